// Stand-in for Photon PUN 2 and the Photon cloud (Photon.Pun), not Photon itself: one in-memory server inside the
// process. PhotonNetwork acts for LocalPlayer, or for the player given last (the other player's machine, played by
// the example); callbacks reach the scene only for LocalPlayer. The lobby is sent the rooms that change.
using System;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using Photon.Realtime;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace Photon.Pun;

public class PhotonView : Component
{
    public bool IsMine;
}

public class MonoBehaviourPunCallbacks : MonoBehaviour
{
    public virtual void OnConnectedToMaster() { }
    public virtual void OnJoinedRoom() { }
    public virtual void OnLeftRoom() { }
    public virtual void OnRoomListUpdate(List<RoomInfo> roomList) { }
    public virtual void OnPlayerEnteredRoom(Player newPlayer) { }
    public virtual void OnPlayerLeftRoom(Player otherPlayer) { }
    public virtual void OnPlayerPropertiesUpdate(Player targetPlayer, Hashtable changedProps) { }
}

public static class PhotonNetwork
{
    private static readonly List<Room> rooms = new();
    private static bool inLobby;
    public static readonly Player LocalPlayer = new();
    public static readonly Dictionary<string, GameObject> Prefabs = new();
    public static bool AutomaticallySyncScene;

    public static string NickName
    {
        get => LocalPlayer.NickName;
        set => LocalPlayer.NickName = value;
    }

    public static Room CurrentRoom => LocalPlayer.room;
    public static Player[] PlayerList => CurrentRoom.players.ToArray();
    public static bool IsMasterClient => CurrentRoom?.players[0] == LocalPlayer;

    private static void Call(IEnumerable<Player> players, Action<MonoBehaviourPunCallbacks> callback)
    {
        if (players.Contains(LocalPlayer)) Array.ForEach(Object.FindObjectsOfType<MonoBehaviourPunCallbacks>(), callback);
    }

    private static void RoomsChanged(params Room[] changed)
    {
        if (inLobby) Call([LocalPlayer], c => c.OnRoomListUpdate(new List<RoomInfo>(changed)));
    }

    /// <summary>
    /// Calls OnConnectedToMaster at once, inside this call, where PUN connects asynchronously and
    /// calls it later.
    /// </summary>
    public static void ConnectUsingSettings() => Call([LocalPlayer], c => c.OnConnectedToMaster());

    public static void JoinLobby()
    {
        inLobby = true;
        RoomsChanged([.. rooms]);
    }

    public static void LeaveLobby() => inLobby = false;

    public static void Disconnect()
    {
        LeaveLobby();
        LeaveRoom();
    }

    public static bool CreateRoom(string name, RoomOptions options, Player player = null)
    {
        // A taken name gives false with no callback, as does JoinRoom for a missing or full room;
        // PUN returns whether the request went out and reports failure through OnCreateRoomFailed
        // or OnJoinRoomFailed.
        if (rooms.Any(r => r.Name == name)) return false;
        var room = new Room { Name = name, MaxPlayers = options.MaxPlayers, CustomProperties = options.CustomRoomProperties };
        rooms.Add(room);
        return Enter(room, player ?? LocalPlayer);
    }

    public static bool JoinRoom(string name, Player player = null)
    {
        var room = rooms.Find(r => r.Name == name);
        return room != null && room.PlayerCount < room.MaxPlayers && Enter(room, player ?? LocalPlayer);
    }

    private static bool Enter(Room room, Player player)
    {
        if (player == LocalPlayer) inLobby = false;
        player.room = room;
        player.ActorNumber = ++room.lastActor;
        room.players.Add(player);
        Call([player], c => c.OnJoinedRoom());
        Call(room.players.Where(p => p != player), c => c.OnPlayerEnteredRoom(player));
        RoomsChanged(room);
        return true;
    }

    public static void LeaveRoom(Player player = null)
    {
        player ??= LocalPlayer;
        var room = player.room;
        if (room == null) return;
        room.players.Remove(player);
        player.room = null;
        if (room.PlayerCount == 0) rooms.Remove(room);
        Call([player], c => c.OnLeftRoom());
        Call([player], c => c.OnConnectedToMaster());
        Call(room.players, c => c.OnPlayerLeftRoom(player));
        RoomsChanged(room);
    }

    public static void SetPlayerCustomProperties(Hashtable properties, Player player = null)
    {
        player ??= LocalPlayer;
        foreach (var (key, value) in properties) player.CustomProperties[key] = value;
        Call(player.room?.players ?? [], c => c.OnPlayerPropertiesUpdate(player, properties));
    }

    /// <summary>
    /// Never reads AutomaticallySyncScene, whereas PUN, called by the master client with that flag
    /// set, makes the other clients load the same scene.
    /// </summary>
    public static void LoadLevel(string name) => SceneManager.LoadScene(name);

    // Clones the prefab registered under that name, active; it is the owner's own on the owner's side.
    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, Player player = null)
    {
        var g = Object.Instantiate(Prefabs[prefabName]);
        g.transform.position = position;
        g.GetComponent<PhotonView>().IsMine = (player ?? LocalPlayer) == LocalPlayer;
        g.SetActive(true);
        return g;
    }
}
