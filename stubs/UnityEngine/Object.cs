// Stand-in for the Unity engine (UnityEngine.dll): objects, game objects, components, behaviours and
// transforms. The lifecycle itself (messages, activation, cloning, destruction) lives in Engine.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

public class Object
{
    private string _name;
    internal bool Destroyed;

    public string name
    {
        get => this is Component component ? component.gameObject.name : _name;
        set
        {
            if (this is Component component)
            {
                component.gameObject.name = value;
            }
            else
            {
                _name = value;
            }
        }
    }

    /// <summary>A destroyed object compares equal to null, as in Unity.</summary>
    public static bool operator ==(Object x, Object y) => IsNull(x) ? IsNull(y) : !IsNull(y) && ReferenceEquals(x, y);
    public static bool operator !=(Object x, Object y) => !(x == y);
    public static implicit operator bool(Object exists) => !IsNull(exists);

    public override bool Equals(object other) => ReferenceEquals(this, other);
    public override int GetHashCode() => base.GetHashCode();
    /// <summary>
    /// Unity's ToString appends the type in parentheses after the name; this stub returns only the
    /// name.
    /// </summary>
    public override string ToString() => name;

    private static bool IsNull(Object o) => o is null || o.Destroyed;

    public static T Instantiate<T>(T original) where T : Object => EngineHost.Clone(original, null);
    public static T Instantiate<T>(T original, Transform parent) where T : Object => EngineHost.Clone(original, parent);
    public static void Destroy(Object obj) => EngineHost.Destroy(obj);
    public static void Destroy(Object obj, float delay) => EngineHost.Destroy(obj, delay);

    /// <summary>Keeps a root object (or the object of a component) when another scene loads.</summary>
    public static void DontDestroyOnLoad(Object target)
    {
        // Unlike Unity, this stub keeps any object given, whether or not it is a root; Unity only
        // keeps root objects (or components on them) and warns otherwise.
        var gameObject = target as GameObject ?? (target as Component)?.gameObject;
        if (gameObject != null)
        {
            gameObject.KeepOnLoad = true;
        }
    }

    /// <summary>The first live component or object of type T on an object active in the scene, in creation order.</summary>
    public static T FindObjectOfType<T>() where T : Object => EngineHost.Find<T>().FirstOrDefault();
    public static T[] FindObjectsOfType<T>() where T : Object => EngineHost.Find<T>().ToArray();
}

public sealed class GameObject : Object
{
    internal readonly List<Component> Components = new List<Component>();
    internal bool ActiveSelf = true;
    internal bool KeepOnLoad;
    private readonly bool _isPrefab;

    /// <summary>
    /// Unity names a game object made with no arguments "New Game Object"; this stub uses
    /// "GameObject".
    /// </summary>
    public GameObject(string name = "GameObject") : this(name, false)
    {
    }

    internal GameObject(string name, bool isPrefab)
    {
        this.name = name;
        _isPrefab = isPrefab;
        // Every game object here gets a RectTransform, even outside a UI; Unity gives a new game
        // object a plain Transform.
        transform = new RectTransform();
        EngineHost.Attach(this, transform);
        if (!isPrefab)
        {
            EngineHost.Register(this);
        }
    }

    public Transform transform { get; }
    public bool activeSelf => ActiveSelf;

    /// <summary>False for destroyed objects and for prefab assets and their children.</summary>
    public bool activeInHierarchy => !Destroyed && ActiveChain && !IsAsset;

    internal bool ActiveChain => ActiveSelf && (transform.parent is null || transform.parent.gameObject.ActiveChain);
    internal bool IsAsset => transform.parent is null ? _isPrefab : transform.parent.gameObject.IsAsset;

    public void SetActive(bool value)
    {
        if (value != ActiveSelf)
        {
            EngineHost.ChangeLive(this, () => ActiveSelf = value);
        }
    }

    public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
    public Component AddComponent(Type componentType) => EngineHost.AddComponent(this, componentType);

    public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

    public Component GetComponent(Type type) =>
        Components.FirstOrDefault(component => !component.Destroyed && type.IsInstanceOfType(component));

    /// <summary>Searches this object and its descendants, depth first, skipping inactive objects.</summary>
    public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();

    public T[] GetComponentsInChildren<T>()
    {
        var found = new List<T>();
        if (ActiveChain)
        {
            Collect(found);
        }
        return found.ToArray();
    }

    private void Collect<T>(List<T> found)
    {
        found.AddRange(Components.Where(component => !component.Destroyed).OfType<T>());
        foreach (var child in transform.Children.Where(child => child.gameObject.ActiveSelf))
        {
            child.gameObject.Collect(found);
        }
    }
}

public class Component : Object
{
    internal GameObject Owner;

    public GameObject gameObject => Owner;
    public Transform transform => Owner.transform;

    public T GetComponent<T>() => Owner.GetComponent<T>();
    public T GetComponentInChildren<T>() => Owner.GetComponentInChildren<T>();
    public T[] GetComponentsInChildren<T>() => Owner.GetComponentsInChildren<T>();
}

public class Behaviour : Component
{
    internal bool Enabled = true;

    public bool enabled
    {
        get => Enabled;
        set
        {
            if (value == Enabled)
            {
                return;
            }
            Enabled = value;
            if (this is MonoBehaviour behaviour)
            {
                EngineHost.Batch(() =>
                {
                    if (value)
                    {
                        EngineHost.Wake(behaviour);
                    }
                    else
                    {
                        EngineHost.Disable(behaviour);
                    }
                });
            }
        }
    }
}

public class MonoBehaviour : Behaviour
{
    internal bool Awoken;
    internal bool Started;

    /// <summary>True between OnEnable and OnDisable.</summary>
    internal bool Live;

    public Coroutine StartCoroutine(IEnumerator routine) => EngineHost.StartCoroutine(this, routine);

    public void StopAllCoroutines() => EngineHost.StopCoroutines(this);

    public void InvokeRepeating(string methodName, float time, float repeatRate) =>
        EngineHost.InvokeRepeating(this, methodName, time, repeatRate);

    public void CancelInvoke(string methodName) => EngineHost.CancelInvoke(this, methodName);
}

/// <summary>Position composes with the parent's by addition only (no scale or rotation).</summary>
public class Transform : Component
{
    internal readonly List<Transform> Children = new List<Transform>();
    private Transform _parent;

    internal Transform()
    {
    }

    public Vector3 localPosition { get; set; }
    public Vector3 localScale { get; set; } = Vector3.one;

    public Vector3 position
    {
        get => _parent is null ? localPosition : _parent.position + localPosition;
        set => localPosition = _parent is null ? value : value - _parent.position;
    }

    public Transform parent
    {
        get => _parent;
        set => SetParent(value);
    }

    public void SetParent(Transform parent, bool worldPositionStays = true) =>
        EngineHost.Reparent(this, parent, worldPositionStays);

    internal void Link(Transform parent)
    {
        _parent?.Children.Remove(this);
        _parent = parent;
        parent?.Children.Add(this);
    }
}

public class RectTransform : Transform
{
    internal RectTransform()
    {
    }

    public Vector2 sizeDelta { get; set; }
}
