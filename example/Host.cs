// Example host: plays Unity's part for the game. It builds each scene's objects from the game's scripts, runs
// frames, and turns typed commands into clicks, keys, the mouse and the other player's moves (see README).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ExitGames.Client.Photon;
using Photon.Pun;
using Photon.Realtime;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// Builds every scene in code by registering one builder per scene name with SceneManager, then
/// drives the game from text commands read line by line from standard input. Do turns one command
/// into an action, runs it, steps SceneManager by FrameTime per frame, and returns a text dump of
/// every active object that has something to show. Builders wire the game's scripts by writing
/// their serialized fields by name through reflection (Add and Set), so each name given must match
/// a field of the script exactly. Networked templates are registered in PhotonNetwork.Prefabs by
/// Prefab, and the "other" commands act as the player Other through the PhotonNetwork calls that
/// take a player.
/// </summary>
public static class Host
{
    public const float FrameTime = 0.1f;
    /// <summary>
    /// The player every "other" command acts for; it is a separate Player from
    /// PhotonNetwork.LocalPlayer, so the in-memory rooms hold two people, and "Autre" is the name
    /// they list.
    /// </summary>
    public static readonly Player Other = new() { NickName = "Autre" };
    /// <summary>
    /// Set by "other spawn" and moved by "other move"; a move before any spawn throws
    /// NullReferenceException, which Main prints as an error line.
    /// </summary>
    private static GameObject otherAvatar;

    static Host()
    {
        // LayerMask.names starts with "Default", so CamBox gets layer index 1; Game looks the
        // index up by name.
        LayerMask.names.Add("CamBox");
        // Each entry builds a scene's objects when SceneManager loads that name. SceneMg sits on
        // the button itself, so "click Jouer moveToConnection" finds the method on the shown
        // object first.
        SceneManager.builders["Intro"] = () => Button("Play", null, "Jouer").AddComponent<SceneMg>();
        // ConnectToServer gets the username field and the Connect button's own label, which the
        // tests read back after each click.
        SceneManager.builders["Connection"] = () => Add<ConnectToServer>(new GameObject("ConnectToServer"),
            "usernameInput", Field("Username", null), "buttonText", Button("Connect", null, "Connexion").GetComponent<TextMeshProUGUI>());
        SceneManager.builders["Lobby"] = Lobby;
        SceneManager.builders["Game"] = Game;
        SceneManager.builders["EndGame"] = () =>
        {
            Button("Menu", null, "Menu").AddComponent<SceneMg>();
            Add<EndScript>(new GameObject("EndScript"), "gostPng", new List<GameObject> { Sprite("GhostImage", null) },
                "humanPng", new List<GameObject> { Sprite("HumanImage", null) });
        };
    }

    public static void Main()
    {
        SceneManager.LoadScene("Intro");
        // One frame of the Intro scene runs and its screen is printed before any input is read.
        Console.WriteLine(Do("wait 1"));
        // Stops at end of input, when ReadLine returns null.
        for (string line; (line = Console.ReadLine()) != null;)
        {
            try
            {
                Console.WriteLine(Do(line));
            }
            catch (Exception e)
            {
                // A command that throws, such as a missing object or an unparsable number, fails
                // before its frames run, so the game stays where it was and the loop goes on.
                Console.WriteLine($"! {line}: {e.Message}");
            }
        }
    }

    // Runs one command, then one frame or more (until no scene switch is pending), and returns the screen.
    public static string Do(string line)
    {
        // Runs of spaces are dropped, so an empty line gives no words and falls to the no-op arm,
        // which still runs one frame.
        var w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // The "wait" action writes this captured local before the frame loop reads it; every other
        // command keeps one frame.
        var frames = 1;
        // Matched on the first two words only, and arguments are not checked, so a missing one
        // throws when the action runs. "click" takes the last word as the method and the rest as
        // the object's name or text; "other create Fermee x" stores psw "x" and locked true, while
        // no fourth word gives psw "" and locked false; "other set" stores "true" or "false" as a
        // bool and anything else as a string; "other spawn" places the clone at its prefab's
        // position.
        Action command = (w.FirstOrDefault(), w.ElementAtOrDefault(1)) switch
        {
            ("type", _) => () => Find(w[1]).GetComponent<TMP_InputField>().text = string.Join(" ", w[2..]),
            ("click", _) => () => Click(Find(string.Join(" ", w[1..^1])), w[^1]),
            ("axis", _) => () => Input.axes[w[1]] = float.Parse(w[2]),
            ("key", _) => () => Input.keysDown.Add(Enum.Parse<KeyCode>(w[1])),
            ("mouse", _) => () => Input.mousePosition = new Vector3(float.Parse(w[1]), float.Parse(w[2]), 0),
            ("wait", _) => () => frames = int.Parse(w[1]),
            ("other", "create") => () => PhotonNetwork.CreateRoom(w[2],
                new RoomOptions { MaxPlayers = 2, CustomRoomProperties = new Hashtable { { "psw", w.ElementAtOrDefault(3) ?? "" }, { "locked", w.Length > 3 } } }, Other),
            ("other", "join") => () => PhotonNetwork.JoinRoom(w[2], Other),
            ("other", "leave") => () => PhotonNetwork.LeaveRoom(Other),
            ("other", "set") => () => PhotonNetwork.SetPlayerCustomProperties(new Hashtable { { w[2], bool.TryParse(w[3], out var b) ? b : w[3] } }, Other),
            ("other", "spawn") => () => otherAvatar = PhotonNetwork.Instantiate(w[2], PhotonNetwork.Prefabs[w[2]].transform.position, Quaternion.identity, Other),
            ("other", "move") => () => otherAvatar.transform.position = new Vector3(float.Parse(w[2]), float.Parse(w[3]), 0),
            _ => () => { }
        };
        // The command runs before the frames, so a typed text, axis, key or mouse position is what
        // the scripts read in the very next frame.
        command();
        // Frames continue past the requested count while a scene load is pending, so a click that
        // switches scene returns the new scene's screen; "wait 0" runs none unless a load is
        // pending. At 0.1 s a frame, "wait 10" covers one second.
        for (var i = 0; i < frames || SceneManager.pending != null; i++) SceneManager.Frame(FrameTime);
        return Screen();
    }

    // As the button's onClick: METHOD on a script of the object shown, else on the scene's script that has it.
    private static void Click(GameObject shown, string method)
    {
        // OrderBy on a bool is stable and puts false first, so behaviours on the shown object come
        // before all others, which keep scene order. First throws when no active behaviour has a
        // public method of that name.
        var target = Object.FindObjectsOfType<MonoBehaviour>().OrderBy(b => b.gameObject != shown).First(b => b.GetType().GetMethod(method) != null);
        // Invoked with no arguments, so the method must take none.
        target.GetType().GetMethod(method).Invoke(target, null);
    }

    // An object on screen, by its name or by the words of its text.
    private static GameObject Find(string name) => Object.FindObjectsOfType<Transform>().Select(t => t.gameObject)
        .First(g => g.name == name || g.GetComponent<TextMeshProUGUI>()?.text == name);

    /// <summary>
    /// Objects come in creation order, since GameObject's constructor appends to
    /// SceneManager.objects, and objects Describe has nothing to say about are left out; the tests
    /// check this order with EndsWith and Contains.
    /// </summary>
    public static string Screen() => $"== {SceneManager.activeScene}\n" +
        string.Join("\n", Object.FindObjectsOfType<Transform>().Select(t => Describe(t.gameObject)).Where(s => s != ""));

    /// <summary>
    /// Builds "name: parts" from whichever of button, input field, text and renderer the object
    /// has; a button named Create labelled Creer reads Create: button "Creer".
    /// </summary>
    private static string Describe(GameObject g)
    {
        var s = g.GetComponent<Button>() != null ? " button" : "";
        if (g.GetComponent<TMP_InputField>() is { } field) s += $" input \"{field.text}\"";
        // The colour is printed only when it is not white, so a red name can be told from a plain
        // one.
        if (g.GetComponent<TextMeshProUGUI>() is { } text) s += $" \"{text.text}\"" + (text.color == Color.white ? "" : $" {text.color}");
        // Position is printed only for objects with a renderer, and the angle only when nonzero,
        // with at most one decimal.
        if (g.GetComponent<Renderer>() != null) s += $" at {g.transform.position}" + (g.transform.eulerAngles.z == 0 ? "" : $" angle {g.transform.eulerAngles.z:0.#}");
        return s == "" ? "" : g.name + ":" + s;
    }

    private static void Lobby()
    {
        // AddComponent sends Awake at once, so LobbyManager's Awake runs before Set below fills
        // its fields.
        var manager = new GameObject("LobbyManager").AddComponent<LobbyManager>();
        var roomPanel = Obj("RoomPanel", null);
        var contentRoom = Obj("Rooms", roomPanel);
        // RoomItem and PlayerItem are inactive templates: they stay off screen and out of
        // FindObjectsOfType, and LobbyManager receives them as its item prefabs.
        var roomItem = Obj("RoomItem", contentRoom, false);
        // The room name is the item's own text, so a listed room is clicked by its name, as in
        // "click Maison OnClickItem".
        Add<RoomItem>(roomItem, "roomName", roomItem.AddComponent<TextMeshProUGUI>(), "lockedText", Text("Locked", roomItem, "verrouillee"), "lobbyManager", manager);
        // The lobby panel and the password popup start hidden; only the room panel shows at first.
        var lobbyPanel = Obj("LobbyPanel", null, false);
        var contentPlayer = Obj("Players", lobbyPanel);
        var playerItem = Obj("PlayerItem", contentPlayer, false);
        Add<PlayerItem>(playerItem, "playerName", playerItem.AddComponent<TextMeshProUGUI>());
        var popup = Obj("PasswordPopup", null, false);
        // Names and values alternate, and each name must be a field declared on LobbyManager
        // itself, since Set looks it up on that type.
        Set(manager, "roomInputField", Field("RoomName", roomPanel), "passwordCreate", Field("PasswordCreate", roomPanel),
            "lobbyPanel", lobbyPanel, "roomPanel", roomPanel, "pswPopup", popup, "roomName", Text("RoomTitle", lobbyPanel, ""),
            "passwordJoin", Field("PasswordJoin", popup), "startButton", Button("Start", lobbyPanel, "Lancer").GetComponent<Button>(),
            "roomItemPrefabs", roomItem.GetComponent<RoomItem>(), "contentRoom", contentRoom.transform,
            "playerItemPrefabs", playerItem.GetComponent<PlayerItem>(), "contentPlayer", contentPlayer.transform, "timeBetweenUpdate", 1f);
        // These buttons get no handler here; "click Creer OnClickCreate" falls through to
        // LobbyManager because the button has no script of its own.
        Button("Create", roomPanel, "Creer");
        Button("Leave", lobbyPanel, "Quitter");
        Button("Submit", popup, "Valider");
    }

    private static void Game()
    {
        // The first Camera found, so it is Camera.main; it sits at the origin.
        var camera = Obj("Main Camera", null).AddComponent<Camera>();
        // A child, so it follows the camera; 16 by 10 matches the camera's view, half-height 5 and
        // half-width 5 × 1600 / 1000 = 8.
        var camBox = Obj("CamBox", camera.gameObject);
        camBox.layer = LayerMask.names.IndexOf("CamBox");
        Add<Collider2D>(camBox, "size", new Vector3(16, 10, 0), "isTrigger", true);

        // Laby is an inactive prefab, so its spots and script do nothing until a clone is
        // activated.
        var laby = Prefab("Laby");
        // Each spot is a child Transform at a local offset from the maze, so it moves with every
        // clone.
        var spot = (float x, float y) => Obj("Spot", laby, true, new Vector3(x, y, 0)).transform;
        Add<LabyScrypt>(laby, "feuFollets", new List<Transform> { spot(2, 2), spot(-2, -2), spot(3, -3), spot(12, 3) },
            "spotLights", new List<Transform> { spot(0, 3), spot(-3, 3), spot(-11, -2) });
        // Wisps and lights are trigger boxes, so an avatar touching one makes both receive
        // OnTriggerEnter2D rather than a collision.
        var wisp = Element("FeuFollet", true);
        var light = Element("Light", true);
        Add<FeuFollet>(wisp, "elementIndicator", wisp.GetComponent<ElementIndicator>());
        Add<Light>(light, "elementIndicator", light.GetComponent<ElementIndicator>());
        // The Soul starts at x -6 and the Human at x 6, tagged "soul" and "human".
        var soul = Avatar("Soul", "soul", -6);
        var human = Avatar("Human", "human", 6);
        // Field names, leading underscores included, must match the script's fields exactly.
        Add<SoulScript>(soul, "dashDistance", 3f, "_dashCost", 2, "_requiredLight", 4);
        Add<HumanScript>(human, "inHand", Sprite("Hand", human).transform);

        var spawners = new GameObject("Spawners");
        // Arguments are evaluated first, so FeuFolletSpawner and LightSpawner are added and
        // awakened before LabyManager, which then receives them as fields.
        Add<LabyManager>(spawners, "ffSpawner", Add<FeuFolletSpawner>(spawners, "feuFollet", wisp.GetComponent<FeuFollet>(), "maxCount", 3, "delay", 1),
            "lightSpawner", Add<LightSpawner>(spawners, "lightPrefab", light.GetComponent<Light>()), "laby_count", 1);
        Add<SpawnLaby>(spawners, "Labys", new List<GameObject> { laby });
        Add<PlayerManager>(spawners, "soulPrefab", soul, "humanPrefab", human);
        // The counters start at 4 lights and 0 wisps.
        Add<SoulInterface>(spawners, "textMeshPro", Text("SoulLights", null, "4"), "txtmp_FeuFollet", Text("SoulWisps", null, "0"));
        Add<HumanInterface>(spawners, "textMeshPro", Text("HumanLights", null, "4"));
        Button("GiveUp", null, "Abandonner").AddComponent<SceneMg>();
    }

    // A prefab for PhotonNetwork.Instantiate: inactive, with a PhotonView, registered by its name.
    private static GameObject Prefab(string name)
    {
        // Inactive, so the template itself never receives frames and is never shown; Instantiate
        // copies it and activates the copy.
        var g = Obj(name, null, false);
        g.AddComponent<PhotonView>();
        // A second prefab with the same name replaces the first in the registry.
        return PhotonNetwork.Prefabs[name] = g;
    }

    // A prefab with a sprite, a box and an ElementIndicator whose indicator is a hidden child.
    private static GameObject Element(string name, bool trigger)
    {
        var g = Prefab(name);
        // The renderer makes Describe print its position.
        g.AddComponent<Renderer>();
        Add<Collider2D>(g, "isTrigger", trigger);
        // The indicator sprite is an inactive child; Instantiate remaps this reference to the
        // copy's own child.
        Add<ElementIndicator>(g, "indicator", Sprite("Indicator", g, false));
        return g;
    }

    private static GameObject Avatar(string name, string tag, float x)
    {
        // Avatars are solid boxes, so two avatars meeting get OnCollisionEnter2D.
        var g = Element(name, false);
        g.transform.position = new Vector3(x, 0, 0);
        g.tag = tag;
        g.AddComponent<Animator>();
        // Job09 expects this speed of 4 units per second.
        Add<PlayerController>(g, "speed", 4f, "elementIndicator", g.GetComponent<ElementIndicator>());
        return g;
    }

    private static GameObject Obj(string name, GameObject parent, bool active = true, Vector3 position = default)
    {
        var g = new GameObject(name);
        g.SetActive(active);
        g.transform.SetParent(parent?.transform);
        // Set after parenting, so the offset is relative to the parent; with no parent it is the
        // world position.
        g.transform.localPosition = position;
        return g;
    }

    private static GameObject Sprite(string name, GameObject parent, bool active = true) => Obj(name, parent, active).AddComponent<Renderer>().gameObject;

    private static TextMeshProUGUI Text(string name, GameObject parent, string words) => Add<TextMeshProUGUI>(Obj(name, parent), "text", words);

    private static TMP_InputField Field(string name, GameObject parent) => Obj(name, parent).AddComponent<TMP_InputField>();

    /// <summary>
    /// A button is a text object with a Button added, so its label is its own text and Find can
    /// match it by its words.
    /// </summary>
    private static GameObject Button(string name, GameObject parent, string words) => Text(name, parent, words).gameObject.AddComponent<Button>().gameObject;

    /// <summary>
    /// The component is added, and awakened if its object is active, before its fields are set.
    /// </summary>
    private static T Add<T>(GameObject g, params object[] fields) where T : Component => Set(g.AddComponent<T>(), fields);

    // Serialized fields, set by name as Unity's scene loader sets them.
    private static T Set<T>(T component, params object[] fields)
    {
        // Pairs of name and value; the field is looked up on T, so T must be the type that
        // declares it, and an unknown name makes GetField return null and SetValue throw.
        for (var i = 0; i < fields.Length; i += 2)
            typeof(T).GetField((string)fields[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(component, fields[i + 1]);
        return component;
    }
}
