// Stand-in for the Unity engine (UnityEngine), not Unity itself: game objects, components, the messages Unity
// sends, 2D boxes, an orthographic camera, input and time, just enough for the game's scripts and the example host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine;

public class SerializeField : Attribute
{
}

public enum KeyCode
{
    LeftShift
}

public record struct Vector3(float x, float y, float z)
{
    public static Vector3 zero => default;
    public Vector3 normalized => this == zero ? zero : this * (1 / MathF.Sqrt(x * x + y * y + z * z));
    public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.x - b.x, a.y - b.y, a.z - b.z);
    public static Vector3 operator *(Vector3 a, float f) => new(a.x * f, a.y * f, a.z * f);
    /// <summary>
    /// Prints only x and y with at most two decimals, unlike Unity, which prints z as well.
    /// </summary>
    public override string ToString() => $"({x:0.##}, {y:0.##})";
}

/// <summary>
/// Identity is the default value here, unlike Unity, where identity is (0, 0, 0, 1).
/// </summary>
public struct Quaternion
{
    public static Quaternion identity => default;
}

/// <summary>
/// No alpha, and it prints as a record, such as Color { r = 1, g = 0, b = 0 }, unlike Unity's
/// Color, which has alpha and prints as RGBA.
/// </summary>
public record struct Color(float r, float g, float b)
{
    public static Color white => new(1, 1, 1);
    public static Color red => new(1, 0, 0);
}

public static class Mathf
{
    public const float Rad2Deg = 180 / MathF.PI;
    public static float Atan2(float y, float x) => MathF.Atan2(y, x);
}

public static class Random
{
    private static readonly System.Random random = new();
    public static float value => (float)random.NextDouble();
    public static int Range(int min, int max) => random.Next(min, max);
}

public static class Debug
{
    public static void Log(object message) => Console.WriteLine(message);
}

public static class Time
{
    public static float time, deltaTime;
}

// Fed by the host: held axes, keys pressed this frame, the mouse in screen pixels.
public static class Input
{
    public static readonly Dictionary<string, float> axes = new();
    public static readonly HashSet<KeyCode> keysDown = new();
    public static Vector3 mousePosition;
    /// <summary>
    /// An axis never set gives 0, unlike Unity, which throws for an axis not set up in its input
    /// settings.
    /// </summary>
    public static float GetAxisRaw(string axis) => axes.GetValueOrDefault(axis);
    public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
}

// Layers by index in names, which the host declares.
public static class LayerMask
{
    public static readonly List<string> names = new() { "Default" };
    public static int GetMask(params string[] layers) => layers.Sum(layer => 1 << names.IndexOf(layer));
}

public class Object
{
    public static void Destroy(GameObject obj) => SceneManager.doomed.Add(obj);

    public static T[] FindObjectsOfType<T>() =>
        SceneManager.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();

    // Copies the hierarchy and its serialized fields; references into the original point at their copies.
    public static T Instantiate<T>(T original, Transform parent = null) where T : Object
    {
        var map = new Dictionary<object, object>();
        var source = original as GameObject ?? (original as Component).gameObject;
        var copy = Copy(source, map);
        copy.name += "(Clone)";
        copy.transform.SetParent(parent);
        foreach (var (from, to) in map.Where(pair => pair.Key is Component).ToList())
            for (var type = from.GetType(); type != typeof(Component); type = type.BaseType)
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (field.IsPublic || field.IsDefined(typeof(SerializeField)))
                        field.SetValue(to, Map(field.GetValue(from), map));
        foreach (var (from, to) in map) if (from is GameObject g) ((GameObject)to).self = g.self;
        copy.Wake();
        return (T)map[original];
    }

    private static object Map(object value, Dictionary<object, object> map)
    {
        if (value is not IList list || !value.GetType().IsGenericType) return value != null && map.TryGetValue(value, out var to) ? to : value;
        var copy = (IList)Activator.CreateInstance(value.GetType());
        foreach (var item in list) copy.Add(Map(item, map));
        return copy;
    }

    private static GameObject Copy(GameObject g, Dictionary<object, object> map)
    {
        var copy = new GameObject(g.name) { tag = g.tag, layer = g.layer, self = false };
        map[g] = copy;
        map[g.transform] = copy.transform;
        foreach (var c in g.components.Skip(1)) map[c] = copy.AddComponent(c.GetType());
        foreach (var child in g.transform.children) Copy(child.gameObject, map).transform.SetParent(copy.transform);
        return copy;
    }
}

public class GameObject : Object
{
    public string name, tag = "Untagged";
    public int layer;
    internal bool self = true;
    internal readonly List<Component> components = new();
    public readonly Transform transform;

    public GameObject(string name)
    {
        this.name = name;
        components.Add(transform = new Transform { gameObject = this });
        SceneManager.objects.Add(this);
    }

    public bool activeSelf => self;
    public bool activeInHierarchy => self && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

    public bool active
    {
        get => self;
        set => SetActive(value);
    }

    public void SetActive(bool value)
    {
        self = value;
        Wake();
    }

    public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

    public Component AddComponent(Type type)
    {
        var c = (Component)Activator.CreateInstance(type);
        c.gameObject = this;
        components.Add(c);
        Wake();
        return c;
    }

    public T GetComponent<T>() where T : class => components.OfType<T>().FirstOrDefault();

    public T GetComponentInChildren<T>() where T : class =>
        !activeInHierarchy ? null : GetComponent<T>() ?? transform.children.Select(c => c.gameObject.GetComponentInChildren<T>()).FirstOrDefault(c => c != null);

    internal void Send(string message, params object[] args)
    {
        foreach (var b in components.OfType<MonoBehaviour>().ToList()) b.Send(message, args);
    }

    // Awake for each behaviour of an active hierarchy that has not had it.
    internal void Wake()
    {
        if (!activeInHierarchy) return;
        foreach (var b in components.OfType<MonoBehaviour>().Where(b => !b.awake).ToList())
        {
            b.awake = true;
            b.Send("Awake");
        }

        foreach (var child in transform.children.ToList()) child.gameObject.Wake();
    }
}

public class Component : Object
{
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;
    public string tag => gameObject.tag;
    public T GetComponent<T>() where T : class => gameObject.GetComponent<T>();
    public T GetComponentInChildren<T>() where T : class => gameObject.GetComponentInChildren<T>();
}

public class Transform : Component
{
    public Vector3 localPosition, eulerAngles;
    public Vector3 localScale = new(1, 1, 1);
    internal Transform parent;
    internal readonly List<Transform> children = new();

    public Vector3 position
    {
        // World position adds up the parents' positions, ignoring their rotation and scale, unlike
        // Unity; Translate likewise ignores the object's own rotation.
        get => parent == null ? localPosition : parent.position + localPosition;
        set => localPosition = parent == null ? value : value - parent.position;
    }

    public void SetParent(Transform p)
    {
        parent?.children.Remove(this);
        parent = p;
        p?.children.Add(this);
    }

    public void Translate(Vector3 translation) => localPosition += translation;
}

// Scripts get Unity's messages by name, private or public; an exception is logged, as Unity does.
public class MonoBehaviour : Component
{
    internal bool awake, started;

    internal void Send(string message, params object[] args)
    {
        try
        {
            GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, args);
        }
        catch (TargetInvocationException e)
        {
            Debug.Log(e.InnerException);
        }
    }
}

public class Animator : Component
{
    private readonly Dictionary<string, bool> bools = new();
    public bool GetBool(string name) => bools.GetValueOrDefault(name);
    public void SetBool(string name, bool value) => bools[name] = value;
}

// Art is a blank placeholder: a renderer has a position and no picture.
public class Renderer : Component
{
    /// <summary>
    /// True only when the main camera's view holds the position, unlike Unity, where any camera
    /// rendering the object makes it visible.
    /// </summary>
    public bool isVisible => Camera.main?.Sees(transform.position) == true;
}

// An orthographic view 10 units high, on a screen of 1600 x 1000 pixels.
public class Camera : Component
{
    private const float pixelWidth = 1600, pixelHeight = 1000, halfHeight = 5, halfWidth = halfHeight * pixelWidth / pixelHeight;
    public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault();

    internal bool Sees(Vector3 p) =>
        MathF.Abs(p.x - transform.position.x) <= halfWidth && MathF.Abs(p.y - transform.position.y) <= halfHeight;

    public Vector3 ScreenToWorldPoint(Vector3 screen) => transform.position +
        new Vector3((screen.x / pixelWidth * 2 - 1) * halfWidth, (screen.y / pixelHeight * 2 - 1) * halfHeight, 0);
}

// A box centred on its object.
public class Collider2D : Component
{
    public Vector3 size = new(1, 1, 0);
    public bool isTrigger;

    internal bool Overlaps(Collider2D o) =>
        MathF.Abs(transform.position.x - o.transform.position.x) * 2 < size.x + o.size.x &&
        MathF.Abs(transform.position.y - o.transform.position.y) * 2 < size.y + o.size.y;
}

public class Collision2D
{
    public Collider2D collider;
}

public struct RaycastHit2D
{
    public Collider2D collider;
    public Vector3 point;
}

public static class Physics2D
{
    private static HashSet<(Collider2D, Collider2D)> touching = new();

    public static RaycastHit2D Raycast(Vector3 origin, Vector3 direction, float distance, int layerMask)
    {
        var hit = new RaycastHit2D();
        var d = direction.normalized;
        foreach (var c in Object.FindObjectsOfType<Collider2D>().Where(c => (layerMask & 1 << c.gameObject.layer) != 0))
        {
            float near = 0, far = distance;
            var p = c.transform.position;
            if (Slab(origin.x - p.x, d.x, c.size.x / 2, ref near, ref far) && Slab(origin.y - p.y, d.y, c.size.y / 2, ref near, ref far))
            {
                distance = near;
                hit = new RaycastHit2D { collider = c, point = origin + d * near };
            }
        }

        return hit;
    }

    // Narrows [near, far] to where the ray is inside the box along one axis.
    private static bool Slab(float from, float d, float half, ref float near, ref float far)
    {
        if (d == 0) return MathF.Abs(from) <= half && near <= far;
        var a = (-half - from) / d;
        var b = (half - from) / d;
        near = MathF.Max(near, MathF.Min(a, b));
        far = MathF.Min(far, MathF.Max(a, b));
        return near <= far;
    }

    // Boxes that start to overlap: both get OnTriggerEnter2D if either is a trigger, else OnCollisionEnter2D.
    internal static void Contacts()
    {
        var colliders = Object.FindObjectsOfType<Collider2D>();
        var now = new HashSet<(Collider2D, Collider2D)>();
        for (var i = 0; i < colliders.Length; i++)
            for (var j = i + 1; j < colliders.Length; j++)
            {
                var (a, b) = (colliders[i], colliders[j]);
                if (!a.Overlaps(b)) continue;
                now.Add((a, b));
                if (touching.Contains((a, b))) continue;
                var trigger = a.isTrigger || b.isTrigger;
                // Only Enter messages are sent and no Rigidbody2D is needed, unlike Unity, which
                // also sends Stay and Exit and needs one on either object.
                a.gameObject.Send(trigger ? "OnTriggerEnter2D" : "OnCollisionEnter2D", trigger ? b : new Collision2D { collider = b });
                b.gameObject.Send(trigger ? "OnTriggerEnter2D" : "OnCollisionEnter2D", trigger ? a : new Collision2D { collider = a });
            }

        touching = now;
    }
}
