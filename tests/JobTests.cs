/*
 * Drives the example host end to end: each test loads a scene through SceneManager, sends Host.Do
 * the same commands typed at the console, and checks the returned screen or the game's state.
 * Rooms, players, Input and scenes are static and shared, so Reset clears room and lobby
 * membership, Other's properties and the axes before each test, and the assembly attribute stops
 * tests running in parallel. Helpers chain commands: Lobby logs in as "Moi", Room also creates
 * "Maison", and Game puts both players in it with a chosen Soul before loading the game scene.
 */
using System;
using System.Linq;
using ExitGames.Client.Photon;
using Photon.Pun;
using Photon.Realtime;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// One test a job of ../shared/jobs.md, then the rules they rest on: the example's scenes, driven by its commands.
public class JobTests
{
    /// <summary>
    /// A third player outside the host's commands, used to own or fill rooms through direct
    /// PhotonNetwork calls.
    /// </summary>
    private static readonly Player Third = new();

    /// <summary>
    /// xUnit makes a new instance for each test, so Reset runs before every one.
    /// </summary>
    public JobTests() => Reset();

    /// <summary>
    /// Leaving does nothing for a player with no room; once all three have left, every room they
    /// were in is empty and dropped from the room list.
    /// </summary>
    private static void Reset()
    {
        PhotonNetwork.LeaveRoom(Host.Other);
        PhotonNetwork.LeaveRoom(Third);
        PhotonNetwork.LeaveRoom();
        PhotonNetwork.LeaveLobby();
        Host.Other.CustomProperties.Clear();
        Input.axes.Clear();
    }

    /// <summary>
    /// Runs the commands in turn and keeps only the last screen.
    /// </summary>
    private static string Do(params string[] commands) => commands.Aggregate("", (_, command) => Host.Do(command));

    private static string Load(string scene, params string[] then)
    {
        SceneManager.LoadScene(scene);
        // The first frame completes the pending scene load before the other commands act on its
        // objects.
        return Do(["wait 1", .. then]);
    }

    /// <summary>
    /// Logs in as "Moi" from the Connection scene, ending in the Lobby.
    /// </summary>
    private static string Lobby(params string[] then) => Load("Connection", ["type Username Moi", "click Connexion OnClickConnect", .. then]);

    /// <summary>
    /// Then creates the open room "Maison", making the local player its master.
    /// </summary>
    private static string Room(params string[] then) => Lobby(["type RoomName Maison", "click Creer OnClickCreate", .. then]);

    // Both players logged in the room; the local one is the Soul or the Human.
    private static string Game(bool soul)
    {
        Room("other join Maison", "other set logged true");
        // Actor numbers count up per room from 1, so the local creator is 1 and Other, joining
        // second, is 2; soulId picks which of them is the Soul.
        var soulId = soul ? PhotonNetwork.LocalPlayer.ActorNumber : Host.Other.ActorNumber;
        // Set directly, so the game loads without clicking Lancer.
        PhotonNetwork.CurrentRoom.SetCustomProperties(new Hashtable { { "soulId", soulId } });
        return Load("Game");
    }

    /// <summary>
    /// Only objects in active hierarchies, so inactive templates never count.
    /// </summary>
    private static GameObject[] Shown(string name) =>
        Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).Where(g => g.name == name).ToArray();

    /// <summary>
    /// Single throws unless exactly one shown object has that name.
    /// </summary>
    private static string Text(string name) => Shown(name).Single().GetComponent<TextMeshProUGUI>().text;

    private static Transform Player => PlayerManager.Instance.player.transform;

    /// <summary>
    /// Position of the first wisp clone shown; throws if there is none.
    /// </summary>
    private static Vector3 Wisp => Shown("FeuFollet(Clone)")[0].transform.position;

    [Fact]
    public void Job01_MoveBetweenScreens()
    {
        // Jouer leads to Connection; Game then stands in for the lobby steps before giving up and
        // returning to the menu.
        Assert.StartsWith("== Connection", Load("Intro", "click Jouer moveToConnection"));
        Game(true);
        Assert.StartsWith("== EndGame", Do("click Abandonner moveToEndGame"));
        Assert.StartsWith("== Intro", Do("click Menu moveToStartGame"));
    }

    [Fact]
    public void Job02_Connect()
    {
        Load("Connection");
        var button = Shown("Connect").Single().GetComponent<TextMeshProUGUI>();
        // With no username typed, the click leaves both the scene and the label unchanged.
        Assert.StartsWith("== Connection", Do("click Connexion OnClickConnect"));
        Assert.Equal("Connexion", button.text);
        Assert.StartsWith("== Lobby", Do("type Username Ame", "click Connexion OnClickConnect"));
        Assert.Equal(("Ame", "Connexion en cours..."), (PhotonNetwork.NickName, button.text));
    }

    [Fact]
    public void Job03_RoomList_LockOnlyWithPassword()
    {
        // Other makes Fermee with password x, so it is locked; Third makes Libre with no custom
        // properties at all.
        Do("other create Fermee x");
        PhotonNetwork.CreateRoom("Libre", new RoomOptions { MaxPlayers = 2 }, Third);
        var screen = Lobby();
        // The Locked line follows its room's name, and Libre, created last, ends the list with
        // none.
        Assert.Contains("\"Fermee\"\nLocked:", screen);
        Assert.EndsWith("\"Libre\"", screen);
    }

    [Fact]
    public void RoomList_LeavesOutFullRooms_DropsHastyUpdates()
    {
        // Third fills Pleine to its 2 places, so the lobby leaves it out until Other leaves.
        Do("other create Pleine");
        PhotonNetwork.JoinRoom("Pleine", Third);
        Assert.DoesNotContain("Pleine", Lobby());
        Assert.Contains("\"Pleine\"", Do("other leave"));
        // An update one frame after the last, inside the 1 s timeBetweenUpdate, is not shown; the
        // test expects Vide only after 10 frames of 0.1 s and one more update.
        Assert.DoesNotContain("Vide", Do("other create Vide"));
        Do("wait 10");
        PhotonNetwork.LeaveRoom(Third);
        Assert.EndsWith("\"Vide\"", Do("wait 1"));
    }

    [Fact]
    public void Job04_CreateRoom()
    {
        // With no room name typed, no room is made even with a password.
        Assert.DoesNotContain("RoomTitle", Lobby("type PasswordCreate secret", "click Creer OnClickCreate"));
        var screen = Do("type RoomName Maison", "click Creer OnClickCreate");
        Assert.Contains("RoomTitle: \"Salle: Maison\"", screen);
        Assert.EndsWith("PlayerItem(Clone): \"Moi\"", screen);
        Assert.DoesNotContain("PasswordJoin", screen);
        Assert.True(PhotonNetwork.IsMasterClient);
        var properties = PhotonNetwork.CurrentRoom.CustomProperties;
        // A password gives a 2-place room with psw set and locked true.
        Assert.Equal((2, "secret", true), (PhotonNetwork.CurrentRoom.MaxPlayers, properties["psw"], properties["locked"]));
    }

    [Fact]
    public void Job05_JoinRoom_RightPassword()
    {
        Do("other create Maison secret");
        Lobby();
        // A locked room asks for its password before joining.
        Assert.Contains("PasswordJoin", Do("click Maison OnClickItem"));
        var screen = Do("type PasswordJoin secret", "click Valider OnSubmitPassword");
        Assert.Contains("Salle: Maison", screen);
        Assert.DoesNotContain("PasswordJoin", screen);
        Assert.Equal(true, PhotonNetwork.LocalPlayer.CustomProperties["logged"]);
    }

    [Fact]
    public void Join_OpenRoomStraightIn_StartOnlyForMaster_WrongPasswordLeaves()
    {
        Do("other create Ouverte");
        // Fermee has a password but no locked key.
        PhotonNetwork.CreateRoom("Fermee", new RoomOptions { MaxPlayers = 2, CustomRoomProperties = new Hashtable { { "psw", "x" } } }, Third);
        Lobby();
        Assert.Contains("Salle: Ouverte", Do("click Ouverte OnClickItem"));
        // Other created Ouverte and is its master, so Lancer never shows locally, even once Other
        // is logged.
        Assert.DoesNotContain("Lancer", Do("other set logged true"));
        // A wrong password leaves the local player in no room, back on the room panel with the
        // popup closed.
        var screen = Do("click Quitter OnClickLeaveRoom", "click Fermee OnClickItem", "type PasswordJoin faux", "click Valider OnSubmitPassword");
        Assert.Null(PhotonNetwork.CurrentRoom);
        Assert.Contains("Create: button", screen);
        Assert.DoesNotContain("PasswordJoin", screen);
    }

    [Fact]
    public void Job06_WaitInRoom()
    {
        var screen = Room("other join Maison");
        // Other, not yet logged, is listed in red; once logged the name has no colour suffix,
        // meaning white, and the master sees Lancer.
        Assert.EndsWith("\"Autre\" Color { r = 1, g = 0, b = 0 }", screen);
        Assert.DoesNotContain("Lancer", screen);
        screen = Do("other set logged true");
        Assert.EndsWith("\"Autre\"", screen);
        Assert.Contains("Start: button \"Lancer\"", screen);
        // With Other gone, Lancer disappears again.
        Assert.DoesNotContain("Lancer", Do("other leave"));
        Assert.Contains("Create: button", Do("click Quitter OnClickLeaveRoom"));
    }

    [Fact]
    public void Job07_StartGame()
    {
        Assert.StartsWith("== Game", Room("other join Maison", "other set logged true", "click Lancer OnStartClicked"));
        var soulId = PhotonNetwork.CurrentRoom.CustomProperties["soulId"];
        // The Soul is one of the two actor numbers in the room.
        Assert.Contains(soulId, new object[] { PhotonNetwork.LocalPlayer.ActorNumber, Host.Other.ActorNumber });
    }

    [Fact]
    public void Job08_SetUpGame()
    {
        // Runs once as each role, resetting in between.
        foreach (var soul in new[] { true, false })
        {
            Reset();
            var screen = Game(soul);
            Assert.Equal(soul ? "Soul(Clone)" : "Human(Clone)", PlayerManager.Instance.player.name);
            Assert.True(PlayerManager.Instance.player.GetComponent<PhotonView>().IsMine);
            Assert.Single(Shown("Laby(Clone)"));
            Assert.Contains("FeuFollet(Clone)", screen);
            Assert.Contains("Light(Clone)", screen);
        }
    }

    [Fact]
    public void Job09_Move()
    {
        Game(true);
        Do("other spawn Human");
        var x = Player.position.x;
        Do("axis Horizontal 1", "wait 4");
        // The axis command runs one frame and wait 4 runs four, so 5 frames of 0.1 s at speed 4
        // give 2 units.
        Assert.Equal(x + 4 * Host.FrameTime * 5, Player.position.x, 3);
        Assert.True(Player.GetComponent<Animator>().GetBool("moving"));
        // The other player's Human, not owned here, stays at its prefab x of 6.
        Assert.Equal(6f, Shown("Human(Clone)").Single().transform.position.x);
        Do("axis Horizontal 0");
        Assert.False(Player.GetComponent<Animator>().GetBool("moving"));
    }

    [Fact]
    public void Job10_Aim()
    {
        Game(false);
        Do("mouse 800 1000");
        // Screen (800, 1000) maps to world ((800 / 1600 × 2 − 1) × 8, (1000 / 1000 × 2 − 1) × 5) =
        // (0, 5) with the camera at the origin; the hand's angle points there, less 90 degrees.
        var expected = MathF.Atan2(5 - Player.position.y, 0 - Player.position.x) * 180 / MathF.PI - 90;
        Assert.Equal(expected, Shown("Hand").Single().transform.eulerAngles.z, 3);
    }

    [Fact]
    public void Job11_Wisps_SpawnedCollectedDestroyedRefilled()
    {
        Game(false);
        Do("other spawn Soul");
        Assert.Single(Shown("FeuFollet(Clone)"));
        // 30 frames are 3 s; the test expects 3 wisps by then, each on a different spot.
        Do("wait 30");
        Assert.Equal(3, Shown("FeuFollet(Clone)").Select(w => w.transform.position).Distinct().Count());
        // Other plays the Soul and picks up one wisp.
        Do($"other move {Wisp.x} {Wisp.y}");
        Assert.Equal("1", Text("SoulWisps"));
        // The test expects the local Human touching a wisp to remove it without adding to the
        // Soul's count.
        Player.position = Wisp;
        Do("wait 1");
        Assert.Equal(("1", 1), (Text("SoulWisps"), Shown("FeuFollet(Clone)").Length));
        Player.position = new Vector3(6, 0, 0);
        // With both players clear of the spots, 30 more frames refill to 3.
        Do("other move 0 0", "wait 30");
        Assert.Equal(3, Shown("FeuFollet(Clone)").Length);
    }

    [Fact]
    public void Job12_Dash_EveryDashCostWisps()
    {
        Game(true);
        // Holding right, then releasing, leaves the Soul facing right without moving it.
        Do("axis Horizontal 1", "axis Horizontal 0");
        var before = Player.position;
        Do("key LeftShift");
        // With no wisps, a dash does nothing.
        Assert.Equal(before, Player.position);
        Do("wait 30");
        foreach (var count in new[] { "1", "2" })
        {
            Player.position = Wisp;
            Do("wait 1");
            Assert.Equal(count, Text("SoulWisps"));
        }

        before = Player.position;
        Do("key LeftShift");
        // Two wisps pay the dash cost of 2 and move the Soul dashDistance 3 to the right, leaving
        // 0.
        Assert.Equal(before + new Vector3(3, 0, 0), Player.position);
        Assert.Equal("0", Text("SoulWisps"));
    }

    [Fact]
    public void Job13_Lights_NeverTwiceOnOneSpot_GhostWins()
    {
        // Three games, since light spots are picked at random.
        for (var game = 0; game < 3; game++)
        {
            Reset();
            var screen = Game(true);
            for (var left = 3; left >= 0; left--)
            {
                var light = Shown("Light(Clone)").Single().transform.position;
                // A new light never appears where the player stands, which is where the last one
                // was taken.
                Assert.NotEqual(Player.position, light);
                Player.position = light;
                screen = Do("wait 2");
                // Both counters drop by one per light from 4, and after the fourth the game ends
                // with the Soul's win.
                if (left > 0) Assert.Equal((left + "", left + ""), (Text("SoulLights"), Text("HumanLights")));
            }

            Assert.StartsWith("== EndGame", screen);
            Assert.Contains("GhostImage", screen);
            Assert.DoesNotContain("HumanImage", screen);
        }
    }

    [Fact]
    public void Job14_CatchTheSoul()
    {
        Game(false);
        // The other player's Soul, moved onto the local Human, ends the game.
        Assert.StartsWith("== EndGame", Do("other spawn Soul", $"other move {Player.position.x} {Player.position.y}"));
    }

    [Fact]
    public void Job15_IndicatorOnCameraBox()
    {
        Game(true);
        // The Human at x 20 is outside the camera box, which reaches x 8, so its indicator shows
        // at (8, 0) on the box's edge; at x 5 it is in view and no Indicator line follows it.
        Assert.Contains("Human(Clone): at (20, 0)\nIndicator: at (8, 0)\n", Do("other spawn Human", "other move 20 0"));
        // Indicators keep a scale of 1.
        Assert.All(Shown("Indicator"), i => Assert.Equal(new Vector3(1, 1, 1), i.transform.localScale));
        Assert.Contains("Human(Clone): at (5, 0)\nHand", Do("other move 5 0"));
    }

    [Fact]
    public void Job16_EndScreen_HumanWinsWithFewerLights()
    {
        Game(true);
        // Giving up as the Soul makes the Human win, leaves the room and turns scene syncing off.
        var screen = Do("click Abandonner moveToEndGame");
        Assert.Contains("HumanImage", screen);
        Assert.DoesNotContain("GhostImage", screen);
        Assert.Null(PhotonNetwork.CurrentRoom);
        Assert.False(PhotonNetwork.AutomaticallySyncScene);
    }
}
