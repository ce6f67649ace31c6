/*
 * Tracks the soul's pickups. Every _dashCost FeuFollet become one dash charge, and left shift
 * spends a charge to jump dashDistance along the last move direction. Collecting _requiredLight
 * lights loads EndGame. The HUDs are updated after each change.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SoulScript : MonoBehaviour
{
    private static SoulScript _instance;
    private int feuFollet;
    private int dash;
    private int lightCount;
    private Photon.Pun.PhotonView view;
    [SerializeField] private float dashDistance;
    [SerializeField] private int _dashCost;
    [SerializeField] private int _requiredLight;
    private PlayerController pc;

    public static SoulScript Instance => _instance;

    private void Awake()
    {
        _instance = this;
    }

    // Start is called before the first frame update
    private void Start()
    {
        pc = GetComponent<PlayerController>();
        view = GetComponent<Photon.Pun.PhotonView>();
    }

    // Update is called once per frame
    private void Update()
    {
        if (!view.IsMine) return;
        HandleDash();
    }

    public void collectFeuFollet()
    {
        feuFollet++;
        // With _dashCost 3, the third pickup sets dash to 1 and feuFollet to 0, and the HUD shows
        // 1*3+0 = 3. The display counts pickups, less those spent on dashes.
        if (feuFollet == _dashCost)
        {
            dash++;
            feuFollet = 0;
        }

        SoulInterface.Instance.setNbFeuFollet(dash * _dashCost + feuFollet);
    }

    public void collectLight()
    {
        lightCount++;
        // Both HUDs show the lights still needed. The null checks let either HUD be missing.
        HumanInterface.Instance?.setNbLight(_requiredLight - lightCount);
        SoulInterface.Instance?.setNbLight(_requiredLight - lightCount);
        if (lightCount == _requiredLight)
        {
            SceneManager.LoadScene("EndGame");
        }
    }

    private void HandleDash()
    {
        if (Input.GetKeyDown(KeyCode.LeftShift) && dash > 0)
        {
            transform.position += pc.LastMoveDirection.normalized * dashDistance;
            dash--;
            SoulInterface.Instance.setNbFeuFollet(dash * _dashCost + feuFollet);
        }
    }

    public int getLight()
    {
        return lightCount;
    }

    public int getRequiredLight()
    {
        return _requiredLight;
    }

}
