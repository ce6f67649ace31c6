/*
 * On the master client only, network-instantiates one random laby prefab here and registers it
 * with LabyManager. Its registration count triggers the spawners' setup.
 */
using System.Collections.Generic;
using Photon.Pun;
using UnityEngine;

public class SpawnLaby : MonoBehaviour
{
    [SerializeField] private List<GameObject> Labys = new List<GameObject>();
    private GameObject laby;


    private void Start()
    {
        if (!PhotonNetwork.IsMasterClient) return;
        var index = Random.Range(0, Labys.Count);
        laby = PhotonNetwork.Instantiate(Labys[index].name, transform.position, Quaternion.identity);
        LabyManager.Instance.addLaby(laby.GetComponent<LabyScrypt>());
    }
}
