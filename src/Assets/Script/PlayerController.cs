/*
 * Moves the locally owned player from raw axis input at a fixed speed and toggles the "moving"
 * animator flag. On the copy owned by the other client it skips movement and aims that copy's
 * indicator at the local player instead.
 */
using Photon.Pun;
using UnityEngine;

public class PlayerController : MonoBehaviour
{
    [SerializeField] private float speed;

    [SerializeField] private ElementIndicator elementIndicator;

    PhotonView photonView;

    /// <summary>
    /// The last nonzero input direction, kept after the keys are released. SoulScript's dash reads
    /// it.
    /// </summary>
    public Vector3 LastMoveDirection;


    private Animator animator;

    // Start is called before the first frame update
    private void Start()
    {
        animator = GetComponentInChildren<Animator>();
        photonView = GetComponent<PhotonView>();
    }

    // Update is called once per frame
    private void Update()
    {
        if (!photonView.IsMine)
        {
            HandleIndicator();
            return;
        }

        HandleMovement();
    }

    private void HandleMovement()
    {
        var moveDir = getMoveDirection();
        if (moveDir != Vector3.zero)
        {
            animator.SetBool("moving", true);
        }
        else if (animator.GetBool("moving"))
        {
            animator.SetBool("moving", false);
        }

        // Normalizing keeps diagonal moves as fast as straight ones. Input (1,1) becomes about
        // (0.71,0.71), so at speed 5 the player covers about 5 units per second either way.
        transform.Translate(moveDir.normalized * speed * Time.deltaTime);
    }

    private void HandleIndicator()
    {
        if (PlayerManager.Instance == null || PlayerManager.Instance.player == null) return;
        if (elementIndicator.target != null) return;
        elementIndicator.target = PlayerManager.Instance.player;
    }

    private Vector3 getMoveDirection()
    {
        var direction = Vector3.zero;
        direction.x = Input.GetAxisRaw("Horizontal");
        direction.y = Input.GetAxisRaw("Vertical");
        if (direction != Vector3.zero) LastMoveDirection = direction;
        return direction;
    }
}
