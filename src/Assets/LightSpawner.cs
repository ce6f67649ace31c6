/*
 * On the master client, keeps one light in play. When none is spawned, it network-instantiates the
 * light at a random spot-light position. DestroyedLight clears the flag, so the next frame spawns
 * another light.
 */
using System.Collections.Generic;
using Photon.Pun;
using UnityEngine;

public class LightSpawner : MonoBehaviour
{
    public static LightSpawner Instance;
    [SerializeField] private Light lightPrefab;
    [SerializeField] private List<Transform> positions;
    /// <summary>
    /// The previous spawn position. getRandomPosition rerolls while it draws this one, so a new
    /// light never reappears in the same place.
    /// </summary>
    private Transform last;
    private bool spawned;

    // Start is called before the first frame update
    private void Start()
    {
        Instance = this;
    }

    // Update is called once per frame
    private void Update()
    {
        if (!PhotonNetwork.IsMasterClient || positions == null || PlayerManager.Instance.player == null) return;
        if (!spawned)
        {
            var pos = getRandomPosition();
            PhotonNetwork.Instantiate(lightPrefab.gameObject.name, pos.position, Quaternion.identity);
            spawned = true;
            last = pos;
        }
    }

    private Transform getRandomPosition()
    {
        Transform pos;
        do
        {
            pos = positions[Random.Range(0, positions.Count)];
        } while (pos == last);

        return pos;
    }

    public void DestroyedLight()
    {
        if (!PhotonNetwork.IsMasterClient) return;
        spawned = false;
    }

    public void InitList()
    {
        positions = LabyManager.Instance.getSpotLightPos();
    }
}
