/*
 * A collectible that aims its indicator at the local player. Touching a soul or a human destroys
 * it, and only a soul gets credit. On destruction it tells the spawner, so its spawn slot frees
 * up.
 */
using Photon.Pun;
using UnityEngine;

public class FeuFollet : MonoBehaviour
{
    /// <summary>
    /// Index into the spawner's position table. The spawner sets it right after spawning and gets
    /// it back through DestroyedFeuFollet.
    /// </summary>
    private int _positionIndex;

    [SerializeField] private ElementIndicator elementIndicator;

    public int PositionIndex
    {
        get => _positionIndex;
        set => _positionIndex = value;
    }

    // Update is called once per frame
    private void Update()
    {
        HandleIndicator();
    }

    private void OnDestroy()
    {
        FeuFolletSpawner.Instance.DestroyedFeuFollet(this);
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        Debug.Log("collide");
        switch (collision.tag)
        {
            case "soul":
                collision.GetComponent<SoulScript>().collectFeuFollet();
                Destroy(gameObject);
                break;
            case "human":
                Destroy(gameObject);
                break;
        }
    }

    private void HandleIndicator()
    {
        if (PlayerManager.Instance == null || PlayerManager.Instance.player == null) return;
        if (elementIndicator.target != null) return;
        elementIndicator.target = PlayerManager.Instance.player;
    }
}
