/*
 * Spawns this client's avatar when the game starts. If the lobby-chosen soulId room property
 * equals the local actor number, it network-instantiates the soul prefab, otherwise the human
 * prefab. The result is kept in player for indicators to target.
 */
using Photon.Pun;
using UnityEngine;

public class PlayerManager : MonoBehaviour
{
    private static PlayerManager _instance;
    public GameObject player;
    [SerializeField] private GameObject soulPrefab;
    [SerializeField] private GameObject humanPrefab;

    public static PlayerManager Instance => _instance;

    private void Awake()
    {
        _instance = this;
    }

    private void Start()
    {
        var soulId = (int)PhotonNetwork.CurrentRoom.CustomProperties["soulId"];
        var prefab = soulId == PhotonNetwork.LocalPlayer.ActorNumber ? soulPrefab : humanPrefab;
        player = PhotonNetwork.Instantiate(prefab.name, prefab.transform.position, Quaternion.identity);
    }
}
