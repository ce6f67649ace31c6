// Stand-in for Unity's scene manager (UnityEngine.SceneManagement), not Unity itself: the scene's objects,
// scenes built by the builders that the host registers, and the host's frame.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement;

public static class SceneManager
{
    internal static readonly List<GameObject> objects = new();
    internal static readonly List<GameObject> doomed = new();
    public static readonly Dictionary<string, Action> builders = new();
    public static string activeScene { get; private set; }
    public static string pending { get; private set; }

    public static void LoadScene(string name) => pending = name;

    // One frame: a pending scene switch, Start for new behaviours, Update, contacts, destroys, time.
    public static void Frame(float deltaTime)
    {
        if (pending != null)
        {
            objects.ToList().ForEach(Kill);
            activeScene = pending;
            pending = null;
            builders[activeScene]();
        }

        Time.deltaTime = deltaTime;
        foreach (var b in Object.FindObjectsOfType<MonoBehaviour>().Where(b => !b.started))
        {
            b.started = true;
            b.Send("Start");
        }

        foreach (var b in Object.FindObjectsOfType<MonoBehaviour>().Where(b => b.started)) b.Send("Update");
        Physics2D.Contacts();
        doomed.ToList().ForEach(Kill);
        doomed.Clear();
        Input.keysDown.Clear();
        Time.time += deltaTime;
    }

    private static void Kill(GameObject g)
    {
        if (!objects.Remove(g)) return;
        g.transform.children.Select(c => c.gameObject).ToList().ForEach(Kill);
        foreach (var b in g.components.OfType<MonoBehaviour>().Where(b => b.awake)) b.Send("OnDestroy");
        g.transform.SetParent(null);
    }
}
