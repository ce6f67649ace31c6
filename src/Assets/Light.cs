/*
 * A light pickup that aims its indicator at the local player. A soul touching it collects the
 * light and destroys it, while a human's touch does nothing. Destruction tells LightSpawner, which
 * then spawns a new light on the master client.
 */
using Photon.Pun;
using UnityEngine;

public class Light : MonoBehaviour
{
    [SerializeField] private ElementIndicator elementIndicator;

    private void OnDestroy()
    {
        LightSpawner.Instance.DestroyedLight();
    }

    // Update is called once per frame
    private void Update()
    {
        HandleIndicator();
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        Debug.Log("collide");
        switch (collision.tag)
        {
            case "soul":
                collision.GetComponent<SoulScript>().collectLight();
                Destroy(gameObject);
                break;
            case "human":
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
