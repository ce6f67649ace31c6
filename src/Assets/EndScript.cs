/*
 * On the end scene, it leaves the network session and shows either the human images or the gost
 * images, chosen from the soul's light count.
 */
using System.Collections.Generic;
using Photon.Pun;
using UnityEngine;

public class EndScript : MonoBehaviour
{
    [SerializeField] private List<GameObject> gostPng = new();
    [SerializeField] private List<GameObject> humanPng = new();

    private void Start()
    {
        PhotonNetwork.LeaveRoom();
        PhotonNetwork.LeaveLobby();
        PhotonNetwork.Disconnect();
        // The human wins when fewer lights than required were collected: for example, 3 of 5 is a
        // human win and 5 of 5 a gost win.
        setHumanWin(SoulScript.Instance.getLight() < SoulScript.Instance.getRequiredLight());
        PhotonNetwork.AutomaticallySyncScene = false;
    }

    public void setHumanWin(bool b)
    {
        if (b)
        {
            foreach (var png in humanPng) png.active = true;

            foreach (var png in gostPng) png.active = false;
        }
        else
        {
            foreach (var png in gostPng) png.active = true;

            foreach (var png in humanPng) png.active = false;
        }
    }
}
