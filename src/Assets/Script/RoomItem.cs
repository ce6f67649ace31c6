/*
 * One row of the lobby's room list. It shows the name and a locked marker, and a click joins the
 * room by the shown name through lobbyManager.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class RoomItem : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI roomName;
    [SerializeField] private TextMeshProUGUI lockedText;
    [SerializeField] private LobbyManager lobbyManager;

    public void SetRoomName(string _roomName, bool locked)
    {
        roomName.text = _roomName;
        Debug.Log(locked);
        lockedText.gameObject.SetActive(locked);
    }

    public void OnClickItem()
    {
        lobbyManager.JoinRoom(roomName.text);
    }
}
