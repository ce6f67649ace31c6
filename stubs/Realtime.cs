// Stand-in for Photon's rooms and players (Photon.Realtime, ExitGames.Client.Photon), not Photon itself: what the
// in-memory server of Photon.cs keeps.
using System.Collections.Generic;
using ExitGames.Client.Photon;

namespace ExitGames.Client.Photon
{
    /// <summary>
    /// Reading a missing key throws here, unlike Photon's Hashtable, which gives null.
    /// </summary>
    public class Hashtable : Dictionary<object, object>
    {
    }
}

namespace Photon.Realtime
{
    public class Player
    {
        public int ActorNumber;
        public string NickName;
        public readonly Hashtable CustomProperties = new();
        internal Room room;
    }

    public class RoomInfo
    {
        public string Name;
        public int MaxPlayers;
        public Hashtable CustomProperties;
        internal readonly List<Player> players = new();
        public int PlayerCount => players.Count;
        public bool RemovedFromList => PlayerCount == 0;
    }

    public class Room : RoomInfo
    {
        internal int lastActor;

        public void SetCustomProperties(Hashtable properties)
        {
            foreach (var (key, value) in properties) CustomProperties[key] = value;
        }
    }

    public class RoomOptions
    {
        public int MaxPlayers;
        public Hashtable CustomRoomProperties = new();
        public string[] CustomRoomPropertiesForLobby;
    }
}
