/*
 * Runs the room list and room screens. It keeps a name-keyed cache of open rooms, rebuilding the
 * list at most once per timeBetweenUpdate. It creates two-player rooms with an optional password
 * and puts a password prompt in front of joining. Each player has a "logged" flag, false on
 * joining and true once admitted. Every player change rebuilds the player list, and only the
 * master sees the start button, once two logged players are in. Start picks the soul at random and
 * loads Game.
 */
using System.Collections.Generic;
using ExitGames.Client.Photon;
using Photon.Pun;
using Photon.Realtime;
using TMPro;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class LobbyManager : MonoBehaviourPunCallbacks
{
    private readonly List<RoomItem> roomItemList = new();
    private readonly List<PlayerItem> playerItemList = new();
    /// <summary>
    /// Room cache kept by name. It is updated on every partial list callback, so throttled rebuilds
    /// don't lose changes.
    /// </summary>
    private readonly Dictionary<string, RoomInfo> rooms = new();

    [SerializeField] private TMP_InputField roomInputField;
    [SerializeField] private GameObject lobbyPanel;
    [SerializeField] private GameObject roomPanel;
    [SerializeField] private GameObject pswPopup;
    [SerializeField] private TextMeshProUGUI roomName;
    [SerializeField] private TMP_InputField passwordCreate;
    [SerializeField] private TMP_InputField passwordJoin;

    [SerializeField] private UnityEngine.UI.Button startButton;

    [SerializeField] private RoomItem roomItemPrefabs;
    [SerializeField] private Transform contentRoom;

    [SerializeField] private PlayerItem playerItemPrefabs;
    [SerializeField] private Transform contentPlayer;

    private float nextUpdate;
    [SerializeField] private float timeBetweenUpdate = 1;

    // Start is called before the first frame update
    private void Start()
    {
        PhotonNetwork.JoinLobby();
        nextUpdate = Time.time;
    }

    public void OnClickCreate()
    {
        if (string.IsNullOrEmpty(roomInputField.text)) return;

        var customProperties = new Hashtable();
        // Only "locked" is exposed to the lobby, so browsing clients see that a password exists
        // but not its value.
        customProperties.Add("psw", passwordCreate.text);
        customProperties.Add("locked", !string.IsNullOrEmpty(passwordCreate.text));

        PhotonNetwork.CreateRoom(roomInputField.text,
            new RoomOptions
            {
                MaxPlayers = 2,
                CustomRoomProperties = customProperties,
                CustomRoomPropertiesForLobby = new[] { "locked" }
            });
    }

    public override void OnJoinedRoom()
    {
        base.OnJoinedRoom();
        rooms.Clear();
        var psw = getPsw(PhotonNetwork.CurrentRoom.CustomProperties);

        var hashtable = new Hashtable() { { "logged", false } };
        PhotonNetwork.SetPlayerCustomProperties(hashtable);

        // The creator and anyone joining a room with no password skip the prompt. Others stay
        // logged false, which keeps the start button hidden, until OnSubmitPassword admits them.
        if (!string.IsNullOrEmpty(psw) && !PhotonNetwork.IsMasterClient)
        {
            pswPopup.SetActive(true);
        }
        else
        {
            join();
        }
    }

    public void join()
    {
        lobbyPanel.SetActive(true);
        roomPanel.SetActive(false);
        pswPopup.SetActive(false);
        roomName.text = "Salle: " + PhotonNetwork.CurrentRoom.Name;
        var hashtable = new Hashtable() { { "logged", true } };
        PhotonNetwork.SetPlayerCustomProperties(hashtable);
        // Lets the master's later LoadLevel also move this client.
        PhotonNetwork.AutomaticallySyncScene = true;
        reloadPlayerList();
    }

    public override void OnRoomListUpdate(List<RoomInfo> roomList)
    {
        foreach (var r in roomList)
            if (r.RemovedFromList) rooms.Remove(r.Name);
            else rooms[r.Name] = r;
        // The cache updates on every call, but the UI rebuild is throttled. With timeBetweenUpdate
        // 1, callbacks at 0.2 s and 0.7 s after a rebuild only touch the cache, and their changes
        // appear at the first callback after that second.
        if (Time.time < nextUpdate) return;
        nextUpdate = Time.time + timeBetweenUpdate;
        base.OnRoomListUpdate(roomList);
        foreach (var item in roomItemList) Destroy(item.gameObject);
        roomItemList.Clear();

        foreach (var r in rooms.Values)
            if (r.PlayerCount < r.MaxPlayers)
            {
                var item = Instantiate(roomItemPrefabs, contentRoom);
                item.gameObject.SetActive(true);
                // A missing "locked" gives null, which Convert.ToBoolean turns into false. Full
                // rooms were already skipped above.
                r.CustomProperties.TryGetValue("locked", out var locked);
                item.SetRoomName(r.Name, System.Convert.ToBoolean(locked));
                roomItemList.Add(item);
            }
    }

    public void JoinRoom(string _roomName)
    {
        PhotonNetwork.JoinRoom(_roomName);
    }

    public void OnSubmitPassword()
    {
        if (getPsw(PhotonNetwork.CurrentRoom.CustomProperties) == passwordJoin.text)
        {
            join();
        }
        else
        {
            // A wrong password leaves the room, and OnLeftRoom then switches back to roomPanel.
            PhotonNetwork.LeaveRoom();
        }
    }


    public void OnClickLeaveRoom()
    {
        PhotonNetwork.LeaveRoom();
    }

    public override void OnLeftRoom()
    {
        lobbyPanel.SetActive(false);
        pswPopup.SetActive(false);
        roomPanel.SetActive(true);
    }

    public override void OnConnectedToMaster()
    {
        base.OnConnectedToMaster();
        // After leaving a room the client returns to the master server, so this rejoins the lobby
        // to get room list updates again.
        PhotonNetwork.JoinLobby();
    }

    public string getPsw(Hashtable customProperties)
    {
        customProperties.TryGetValue("psw", out var customInfo);
        return System.Convert.ToString(customInfo);
    }

    public void reloadPlayerList()
    {
        foreach (var item in playerItemList) Destroy(item.gameObject);
        playerItemList.Clear();
        // allLogged ANDs every player's flag, so one player still at the password prompt keeps it
        // false.
        var allLogged = true;
        foreach (var p in PhotonNetwork.PlayerList)
        {
            var item = Instantiate(playerItemPrefabs, contentPlayer);
            item.gameObject.SetActive(true);
            p.CustomProperties.TryGetValue("logged", out var temp);
            var logged = System.Convert.ToBoolean(temp);
            allLogged = allLogged && logged;
            item.SetPlayerName(p.NickName, logged);
            playerItemList.Add(item);
        }

        // For example, with two players where the master is logged and the guest is not, the
        // button stays hidden. A non-master never sees it.
        if (PhotonNetwork.CurrentRoom.PlayerCount == 2 && PhotonNetwork.IsMasterClient && allLogged)
            startButton.gameObject.SetActive(true);
        else
            startButton.gameObject.SetActive(false);
    }

    public override void OnPlayerEnteredRoom(Player newPlayer)
    {
        base.OnPlayerEnteredRoom(newPlayer);
        reloadPlayerList();
    }

    public override void OnPlayerLeftRoom(Player otherPlayer)
    {
        base.OnPlayerLeftRoom(otherPlayer);
        reloadPlayerList();
    }

    public override void OnPlayerPropertiesUpdate(Player targetPlayer, Hashtable changedProps)
    {
        base.OnPlayerPropertiesUpdate(targetPlayer, changedProps);
        reloadPlayerList();
    }

    public void OnStartClicked()
    {
        var players = PhotonNetwork.PlayerList;
        var customProperties = PhotonNetwork.CurrentRoom.CustomProperties;
        // Random.value above 0.5 picks the first listed player, otherwise the second. This needs
        // exactly two players, which the start button ensures.
        customProperties.Add("soulId", (Random.value > 0.5 ? players[0].ActorNumber : players[1].ActorNumber));
        PhotonNetwork.CurrentRoom.SetCustomProperties(customProperties);
        // With AutomaticallySyncScene set in join, the other client follows into Game, where
        // PlayerManager reads soulId.
        PhotonNetwork.LoadLevel("Game");
    }
}
