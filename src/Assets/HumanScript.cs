/*
 * For the locally owned human, turns the inHand transform each frame to face the mouse cursor. Any
 * collision with an object tagged soul loads the EndGame scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class HumanScript : MonoBehaviour
{
    [SerializeField] private Transform inHand;
    private PlayerController playerController;
    private Photon.Pun.PhotonView view;
    private static HumanScript _instance;
    public static HumanScript Instance => _instance;

    private void Awake()
    {
        _instance = this;
    }

    // Start is called before the first frame update
    private void Start()
    {
        playerController = GetComponent<PlayerController>();
        view = GetComponent<Photon.Pun.PhotonView>();
    }

    // Update is called once per frame
    private void Update()
    {
        if (!view.IsMine) return;
        moveOnHand(getAngle());
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.collider.tag == "soul") 
        {
            SceneManager.LoadScene("EndGame");
        }
    }

    private float getAngle()
    {
        var direction = (Camera.main.ScreenToWorldPoint(Input.mousePosition) - transform.position).normalized;
        // Atan2 gives the angle from the +x axis. A cursor straight above gives 90, and moveOnHand
        // subtracts 90 so the hand's up axis points at the cursor (rotation 0 here).
        var angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
        return angle;
    }

    private void moveOnHand(float angle)
    {
        inHand.transform.eulerAngles = new Vector3(0f, 0f, angle - 90);
    }
}
