// A plain stand-in for the parts of the Unity engine that the plug-in, the game's stand-ins and the example call.
// No rendering and no frames: objects, components and the hierarchy are real, and Destroy works at once.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public class Object
{
  private static readonly List<Object> live = []; // what Resources.FindObjectsOfTypeAll sees
  private static int lastId;
  private readonly int id = ++lastId;
  private bool destroyed;

  public string name { get; set; } = "";

  public Object() => live.Add(this);

  public int GetInstanceID() => id;

  // As in the engine, a destroyed object counts as false.
  public static implicit operator bool(Object? obj) => obj is not null && !obj.destroyed;

  public static void Destroy(Object obj)
  {
    if (!obj) return;
    obj.destroyed = true;
    live.Remove(obj);
    obj.OnDestroyed();
  }

  private protected virtual void OnDestroyed() { }

  internal static IEnumerable<T> Live<T>() => live.OfType<T>();

  // The engine calls these messages by name, private or not.
  private protected void Message(string method) =>
    GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, null);
}

public sealed class GameObject : Object
{
  private readonly List<Component> components = [];

  public GameObject(string name)
  {
    this.name = name;
    transform = AddComponent<RectTransform>(); // every object here is a UI object
  }

  public Transform transform { get; }
  public bool activeSelf { get; } = true; // nothing here deactivates an object

  public T AddComponent<T>() where T : Component, new()
  {
    T component = new() { gameObject = this };
    components.Add(component);
    component.Added();
    return component;
  }

  public T GetComponent<T>() => components.Where(c => c).OfType<T>().FirstOrDefault();

  public bool TryGetComponent<T>(out T component) => (component = GetComponent<T>()) != null;

  private protected override void OnDestroyed()
  {
    foreach (Transform child in transform.Cast<Transform>().ToList()) Destroy(child.gameObject);
    transform.SetParent(null);
    foreach (Component c in components.ToList()) Destroy(c);
  }
}

public class Component : Object
{
  public GameObject gameObject { get; internal set; } = null!;
  public Transform transform => gameObject.transform;

  public T GetComponent<T>() => gameObject.GetComponent<T>();

  internal virtual void Added() { }
}

public class Behaviour : Component
{
  public bool enabled { get; set; } = true;
}

public class MonoBehaviour : Behaviour
{
  internal override void Added() => Message("Awake");
  private protected override void OnDestroyed() => Message("OnDestroy");
}

public class Transform : Component, IEnumerable
{
  private readonly List<Transform> children = [];
  private Transform? parent;

  public int childCount => children.Count;

  public void SetParent(Transform? value)
  {
    parent?.children.Remove(this);
    parent = value;
    parent?.children.Add(this);
  }

  public Transform GetChild(int index) => children[index];

  /// <summary>
  /// Only direct children are searched, and a slash is not read as a path separator. Unity's Find
  /// follows a path such as "a/b".
  /// </summary>
  public Transform? Find(string name) => children.FirstOrDefault(c => c.gameObject.name == name);

  public IEnumerator GetEnumerator() => children.GetEnumerator();
}

public sealed class RectTransform : Transform { }

public class Texture : Object { }

public class Material : Object
{
  public Texture? mainTexture { get; set; }
}

public struct Color(float r, float g, float b, float a)
{
  public float r = r, g = g, b = b, a = a;
}

public static class ColorUtility
{
  public static string ToHtmlStringRGBA(Color c) =>
    string.Concat(new[] { c.r, c.g, c.b, c.a }.Select(v => Mathf.RoundToInt(Math.Clamp(v, 0f, 1f) * 255f).ToString("X2", CultureInfo.InvariantCulture)));
}

public static class Mathf
{
  public static int RoundToInt(float f) => (int)Math.Round(f);
  /// <summary>
  /// This uses a fixed absolute tolerance. Unity scales its tolerance with the larger of the two
  /// magnitudes.
  /// </summary>
  public static bool Approximately(float a, float b) => Math.Abs(a - b) < 1e-5f;
}

public static class Resources
{
  public static T[] FindObjectsOfTypeAll<T>() where T : Object => Object.Live<T>().ToArray();
}
