// Stand-in for the Unity engine (UnityEngine.dll): the player loop and object lifecycle (messages,
// activation, coroutines, invokes, cloning, destruction, scenes), driven by EngineHost, the host side of the
// engine that only this stand-in has.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace UnityEngine;

public class YieldInstruction
{
}

public sealed class WaitForSeconds : YieldInstruction
{
    internal readonly float Seconds;

    public WaitForSeconds(float seconds)
    {
        Seconds = seconds;
    }
}

public class AsyncOperation : YieldInstruction
{
    private volatile bool _isDone;

    internal AsyncOperation()
    {
    }

    public bool isDone => _isDone;

    internal void Complete() => _isDone = true;
}

/// <summary>
/// A running coroutine: a stack of iterators (a yielded IEnumerator runs nested) and what the top one waits
/// for. It resumes at most once per frame, never in the frame it last ran.
/// </summary>
public sealed class Coroutine : YieldInstruction
{
    internal readonly MonoBehaviour Owner;
    internal bool Done;
    private readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
    private object _waitFor;
    private double _resumeAt;
    private int _lastFrame;

    internal Coroutine(MonoBehaviour owner, IEnumerator routine)
    {
        Owner = owner;
        _stack.Push(routine);
    }

    private bool Ready => _waitFor switch
    {
        WaitForSeconds _ => Time.Now >= _resumeAt,
        AsyncOperation operation => operation.isDone,
        Coroutine other => other.Done,
        _ => true
    };

    internal void Resume()
    {
        if (!Done && _lastFrame != EngineHost.FrameCount && Ready)
        {
            Run();
        }
    }

    internal void Run()
    {
        _lastFrame = EngineHost.FrameCount;
        while (!Done)
        {
            var top = _stack.Peek();
            bool moved;
            try
            {
                moved = top.MoveNext();
            }
            catch (Exception e)
            {
                Done = true;
                // An exception ends this coroutine alone, as in Unity, but Unity only logs it.
                // Fault instead keeps the exception and rethrows it when the outermost batch ends,
                // or at once when no batch is running, so the caller of RunFrame sees it.
                EngineHost.Fault(e);
                return;
            }
            if (Done)
            {
                return;
            }
            if (!moved)
            {
                _stack.Pop();
                Done = _stack.Count == 0;
            }
            else if (top.Current is IEnumerator nested)
            {
                _stack.Push(nested);
            }
            else
            {
                _waitFor = top.Current;
                _resumeAt = _waitFor is WaitForSeconds wait ? Time.Now + wait.Seconds : 0;
                return;
            }
        }
    }
}

/// <summary>
/// Stand-in only: the host side of the engine. Programs and tests drive frames, scenes, focus, quit and input
/// through it, and build objects the way a scene or prefab would.
/// </summary>
public static class EngineHost
{
    private const BindingFlags Declared =
        BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

    private sealed class Invocation
    {
        public MonoBehaviour Owner;
        public string Method;
        public double Due;
        public float Rate;
        public bool Cancelled;
    }

    private static readonly List<GameObject> Objects = new List<GameObject>();
    private static readonly List<Component> Components = new List<Component>();
    private static readonly List<GameObject> Prefabs = new List<GameObject>();
    private static readonly List<Coroutine> Coroutines = new List<Coroutine>();
    private static readonly List<Invocation> Invocations = new List<Invocation>();
    private static readonly List<(Object Target, double Due)> Doomed = new List<(Object, double)>();
    private static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
    private static readonly Dictionary<(Type, string), MethodInfo> Methods = new Dictionary<(Type, string), MethodInfo>();
    private static string _pendingScene;
    private static int _deferred;
    private static int _batchDepth;
    private static ExceptionDispatchInfo _fault;
    private static Vector3 _mousePosition;
    private static bool _mouseHeld;

    /// <summary>Lines written by Debug.Log, oldest first.</summary>
    public static List<string> Log { get; } = new List<string>();

    internal static int FrameCount { get; private set; }

    /// <summary>Destroys every object (OnDisable/OnDestroy run) and forgets prefabs, scenes, time, log and input.</summary>
    public static void Reset()
    {
        _deferred = 0;
        _batchDepth = 0;
        _fault = null;
        _pendingScene = null;
        try
        {
            Batch(() =>
            {
                foreach (var gameObject in Objects.Where(o => o.transform.parent is null).Concat(Prefabs).Concat(Objects).ToArray())
                {
                    Destroy(gameObject);
                }
            });
        }
        finally
        {
            Objects.Clear();
            Components.Clear();
            Prefabs.Clear();
            Coroutines.Clear();
            Invocations.Clear();
            Doomed.Clear();
            Scenes.Clear();
            SceneManager.Loaded = null;
            SceneManager.Unloaded = null;
            SceneManager.Active = default;
            FrameCount = 0;
            Time.Now = 0;
            Time.deltaTime = 0;
            lock (Log)
            {
                Log.Clear();
            }
            SetMouse(default, false);
            Input.mousePosition = default;
            Input.Held = Input.WasHeld = false;
            PlayerPrefs.DropCache();
            Resources.DropCache();
        }
    }

    /// <summary>
    /// One frame: pending scene load, Start of new behaviours, Update, coroutines, invokes, delayed destroys.
    /// The first exception a message or coroutine threw is rethrown once the frame is done.
    /// </summary>
    public static void RunFrame(float deltaTime = 1 / 60f) => Batch(() =>
    {
        FrameCount++;
        Time.Now += deltaTime;
        Time.deltaTime = deltaTime;
        Input.WasHeld = Input.Held;
        Input.Held = _mouseHeld;
        Input.mousePosition = _mousePosition;
        if (_pendingScene != null)
        {
            string scene = _pendingScene;
            _pendingScene = null;
            LoadScene(scene);
        }
        foreach (var behaviour in Behaviours().Where(b => b.Live && !b.Started))
        {
            behaviour.Started = true;
            if (Send(behaviour, "Start") is IEnumerator routine)
            {
                StartCoroutine(behaviour, routine);
            }
        }
        foreach (var behaviour in Behaviours().Where(b => b.Live && b.Started))
        {
            Send(behaviour, "Update");
        }
        foreach (var coroutine in Coroutines.ToArray())
        {
            coroutine.Resume();
        }
        foreach (var invocation in Invocations.ToArray())
        {
            while (!invocation.Cancelled && Time.Now >= invocation.Due)
            {
                invocation.Due += invocation.Rate;
                Send(invocation.Owner, invocation.Method);
            }
        }
        foreach (var doomed in Doomed.Where(d => Time.Now >= d.Due).ToArray())
        {
            Doomed.Remove(doomed);
            Destroy(doomed.Target);
        }
        Coroutines.RemoveAll(c => c.Done);
        Objects.RemoveAll(o => o.Destroyed);
        Components.RemoveAll(c => c.Destroyed);
    });

    public static void RunFrames(int count, float deltaTime = 1 / 60f)
    {
        for (int i = 0; i < count; i++)
        {
            RunFrame(deltaTime);
        }
    }

    /// <summary>Runs frames, sleeping a few ms of real time each, until the condition holds or the timeout passes.</summary>
    public static bool RunUntil(Func<bool> condition, float timeoutSeconds = 10, float deltaTime = 1 / 60f)
    {
        var watch = Stopwatch.StartNew();
        while (!condition())
        {
            if (watch.Elapsed.TotalSeconds > timeoutSeconds)
            {
                return false;
            }
            RunFrame(deltaTime);
            Thread.Sleep(2);
        }
        return true;
    }

    public static void SendFocus(bool focus) => Broadcast("OnApplicationFocus", focus);

    /// <summary>OnApplicationQuit on every live behaviour, then PlayerPrefs.Save().</summary>
    public static void Quit()
    {
        try
        {
            Broadcast("OnApplicationQuit");
        }
        finally
        {
            PlayerPrefs.Save();
        }
    }

    public static void RegisterScene(string name, Action build) => Scenes[name] = build;

    /// <summary>
    /// Loads a registered scene now: destroys the root objects not kept by DontDestroyOnLoad, fires
    /// sceneUnloaded, runs the builder (Awake/OnEnable wait until it returns), then fires sceneLoaded.
    /// </summary>
    public static void LoadScene(string name)
    {
        var build = SceneBuilder(name);
        Batch(() =>
        {
            foreach (var root in Objects.Where(o => !o.Destroyed && o.transform.parent is null && !o.KeepOnLoad).ToArray())
            {
                Destroy(root);
            }
            if (SceneManager.Active.name != null)
            {
                SceneManager.Unloaded?.Invoke(SceneManager.Active);
            }
            SceneManager.Active = new Scene(name);
            Deferred(build);
            SceneManager.Loaded?.Invoke(SceneManager.Active, LoadSceneMode.Single);
        });
    }

    /// <summary>A GameObject that is an asset: it and its children get no messages and are not found by Find*.</summary>
    public static GameObject CreatePrefab(string name)
    {
        var prefab = new GameObject(name, true);
        Prefabs.Add(prefab);
        return prefab;
    }

    /// <summary>Sets a field of any visibility, searched up the class hierarchy, as the inspector would.</summary>
    public static void SetField(object target, string fieldName, object value)
    {
        for (var type = target.GetType(); type != null; type = type.BaseType)
        {
            var field = type.GetField(fieldName, Declared);
            if (field != null)
            {
                if (value is IConvertible && field.FieldType.IsPrimitive && value.GetType() != field.FieldType)
                {
                    value = Convert.ChangeType(value, field.FieldType);
                }
                field.SetValue(target, value);
                return;
            }
        }
        throw new MissingFieldException(target.GetType().FullName, fieldName);
    }

    /// <summary>
    /// Gives every null serialized GameObject/Component field a fresh child object named after the field,
    /// holding that component, recursively for the new components (fields named ...Prefab are left to the
    /// caller: they hold assets). Messages run once all exist.
    /// </summary>
    public static void FillChildren(Component component) =>
        Batch(() => Deferred(() => Fill(component, new HashSet<Type>())));

    public static void Click(Button button)
    {
        if (button == null || !button.gameObject.activeInHierarchy || !button.enabled)
        {
            throw new InvalidOperationException("Button '" + button?.name + "' is not active and enabled.");
        }
        Batch(button.onClick.Invoke);
    }

    /// <summary>Sets the mouse position and whether the left button is held, as seen from the next frame.</summary>
    public static void SetMouse(Vector3 position, bool buttonDown)
    {
        _mousePosition = position;
        _mouseHeld = buttonDown;
    }

    internal static void Register(GameObject gameObject) => Objects.Add(gameObject);

    internal static void Attach(GameObject gameObject, Component component)
    {
        component.Owner = gameObject;
        gameObject.Components.Add(component);
        Components.Add(component);
    }

    internal static IEnumerable<T> Find<T>() where T : Object =>
        Objects.Where(o => o.activeInHierarchy).Cast<Object>()
            .Concat(Components.Where(c => !c.Destroyed && c.gameObject.activeInHierarchy))
            .OfType<T>();

    /// <summary>Runs the action; a message's exception does not cut it short, the first is rethrown at the outermost end.</summary>
    internal static void Batch(Action action)
    {
        _batchDepth++;
        ExceptionDispatchInfo fault = null;
        try
        {
            action();
        }
        finally
        {
            if (--_batchDepth == 0)
            {
                fault = _fault;
                _fault = null;
            }
        }
        fault?.Throw();
    }

    internal static void Fault(Exception e)
    {
        if (_batchDepth == 0)
        {
            ExceptionDispatchInfo.Throw(e);
        }
        _fault ??= ExceptionDispatchInfo.Capture(e);
    }

    /// <summary>Runs the action with Awake/OnEnable held back, then wakes whatever went live meanwhile.</summary>
    private static void Deferred(Action action)
    {
        _deferred++;
        try
        {
            action();
        }
        finally
        {
            _deferred--;
        }
        foreach (var behaviour in Behaviours())
        {
            Wake(behaviour);
        }
    }

    private static MonoBehaviour[] Behaviours() => Components.OfType<MonoBehaviour>().ToArray();

    /// <summary>Invokes a message (the most derived declaration of that name and arity) if the type has one.</summary>
    private static object Send(MonoBehaviour behaviour, string message, params object[] args)
    {
        try
        {
            return FindMethod(behaviour.GetType(), message, args.Length)
                ?.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, args, null);
        }
        catch (Exception e)
        {
            // Unity logs an exception from a message such as Awake or Update and goes on. Here the
            // first one is kept and rethrown when the outermost batch ends, while the rest of that
            // batch still runs.
            Fault(e);
            return null;
        }
    }

    private static MethodInfo FindMethod(Type type, string name, int arity)
    {
        if (!Methods.TryGetValue((type, name), out var method))
        {
            for (var t = type; method == null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                method = t.GetMethods(Declared).FirstOrDefault(m =>
                    m.Name == name && m.GetParameters().Length == arity && !m.ContainsGenericParameters);
            }
            Methods[(type, name)] = method;
        }
        return method;
    }

    private static void Broadcast(string message, params object[] args) => Batch(() =>
    {
        foreach (var behaviour in Behaviours().Where(b => b.Awoken && b.gameObject.activeInHierarchy))
        {
            Send(behaviour, message, args);
        }
    });

    /// <summary>Awake (once) then OnEnable (if enabled), when the behaviour's object is active in the scene.</summary>
    internal static void Wake(MonoBehaviour behaviour)
    {
        if (_deferred > 0 || !behaviour.gameObject.activeInHierarchy || behaviour.Destroyed)
        {
            return;
        }
        if (!behaviour.Awoken)
        {
            behaviour.Awoken = true;
            Send(behaviour, "Awake");
        }
        if (behaviour.enabled && !behaviour.Live && behaviour.gameObject.activeInHierarchy && !behaviour.Destroyed)
        {
            behaviour.Live = true;
            Send(behaviour, "OnEnable");
        }
    }

    internal static void Disable(MonoBehaviour behaviour)
    {
        if (behaviour.Live)
        {
            behaviour.Live = false;
            Send(behaviour, "OnDisable");
        }
    }

    /// <summary>Wakes (live) or disables and stops the coroutines of (not live) every behaviour in the hierarchy.</summary>
    private static void SetLive(GameObject gameObject, bool live)
    {
        foreach (var behaviour in gameObject.Components.OfType<MonoBehaviour>().ToArray())
        {
            if (live)
            {
                Wake(behaviour);
            }
            else
            {
                Disable(behaviour);
                StopCoroutines(behaviour);
            }
        }
        foreach (var child in gameObject.transform.Children.ToArray())
        {
            SetLive(child.gameObject, live);
        }
    }

    /// <summary>Applies a change of activation or parent and sends the messages it calls for.</summary>
    internal static void ChangeLive(GameObject gameObject, Action change)
    {
        bool was = gameObject.activeInHierarchy;
        change();
        bool now = gameObject.activeInHierarchy;
        if (was != now)
        {
            Batch(() => SetLive(gameObject, now));
        }
    }

    internal static void Reparent(Transform transform, Transform parent, bool worldPositionStays)
    {
        if (parent == null)
        {
            parent = null; // a destroyed parent counts as none
        }
        for (var ancestor = parent; ancestor != null; ancestor = ancestor.parent)
        {
            if (ancestor == transform)
            {
                throw new InvalidOperationException("A transform cannot be parented under itself or its descendants.");
            }
        }
        var world = transform.position;
        ChangeLive(transform.gameObject, () =>
        {
            transform.Link(parent);
            if (worldPositionStays)
            {
                transform.position = world;
            }
        });
    }

    internal static Component AddComponent(GameObject gameObject, Type type)
    {
        if (gameObject.Destroyed || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract
            || typeof(Transform).IsAssignableFrom(type))
        {
            throw new ArgumentException("Cannot add a component of type " + type + " to '" + gameObject.name + "'.");
        }
        Component added = null;
        Batch(() =>
        {
            foreach (var attribute in type.GetCustomAttributes<RequireComponent>(true))
            {
                if (gameObject.GetComponent(attribute.Required) == null)
                {
                    AddComponent(gameObject, attribute.Required);
                }
            }
            added = (Component)Activator.CreateInstance(type, true);
            Attach(gameObject, added);
            if (added is MonoBehaviour behaviour)
            {
                Wake(behaviour);
            }
        });
        return added;
    }

    internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
    {
        if (routine == null)
        {
            throw new ArgumentNullException(nameof(routine));
        }
        if (!owner.gameObject.activeInHierarchy)
        {
            Debug.Log("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
            return null;
        }
        var coroutine = new Coroutine(owner, routine);
        Coroutines.Add(coroutine);
        coroutine.Run();
        return coroutine;
    }

    internal static void StopCoroutines(MonoBehaviour owner)
    {
        foreach (var coroutine in Coroutines.Where(c => c.Owner == owner))
        {
            coroutine.Done = true;
        }
    }

    internal static void InvokeRepeating(MonoBehaviour owner, string method, float time, float repeatRate)
    {
        if (repeatRate <= 0 || FindMethod(owner.GetType(), method, 0) == null)
        {
            throw new ArgumentException("Cannot invoke " + owner.GetType().Name + "." + method + " every " + repeatRate + " s.");
        }
        Invocations.Add(new Invocation { Owner = owner, Method = method, Due = Time.Now + time, Rate = repeatRate });
    }

    /// <summary>Cancels the owner's invokes of the method, or all of them when method is null.</summary>
    internal static void CancelInvoke(MonoBehaviour owner, string method)
    {
        foreach (var invocation in Invocations.Where(i => i.Owner == owner && (method == null || i.Method == method)))
        {
            invocation.Cancelled = true;
        }
        Invocations.RemoveAll(i => i.Cancelled);
    }

    /// <summary>Destroys at once: OnDisable, then OnDestroy of behaviours that woke; the hierarchy goes with it.</summary>
    internal static void Destroy(Object target)
    {
        if (target == null)
        {
            return;
        }
        if (target is Transform)
        {
            throw new InvalidOperationException("Destroying a transform is not allowed; destroy its game object.");
        }
        // Unity's Object.Destroy takes effect only after the current Update loop. Here OnDisable
        // and OnDestroy run, and a game object leaves its parent, before this call returns, so
        // later code in the same Update already sees the object destroyed.
        Batch(() =>
        {
            if (target is GameObject gameObject)
            {
                SetLive(gameObject, false);
                Kill(gameObject);
                gameObject.transform.Link(null);
            }
            else if (target is Component component)
            {
                if (component is MonoBehaviour behaviour)
                {
                    Disable(behaviour);
                }
                Kill(component);
                component.gameObject.Components.Remove(component);
            }
            target.Destroyed = true;
        });
    }

    internal static void Destroy(Object target, float delay)
    {
        if (delay <= 0)
        {
            Destroy(target);
        }
        else if (target != null)
        {
            Doomed.Add((target, Time.Now + delay));
        }
    }

    private static void Kill(GameObject gameObject)
    {
        foreach (var component in gameObject.Components.ToArray())
        {
            Kill(component);
        }
        foreach (var child in gameObject.transform.Children.ToArray())
        {
            Kill(child.gameObject);
        }
        gameObject.Destroyed = true;
    }

    private static void Kill(Component component)
    {
        if (component is MonoBehaviour behaviour && !behaviour.Destroyed)
        {
            StopCoroutines(behaviour);
            CancelInvoke(behaviour, null);
            if (behaviour.Awoken)
            {
                Send(behaviour, "OnDestroy");
            }
        }
        component.Destroyed = true;
    }

    internal static void QueueScene(string name)
    {
        // An unregistered name throws here, when the load is queued, not at the next frame; Unity
        // instead logs an error for a scene it cannot load and loads nothing.
        SceneBuilder(name);
        _pendingScene = name;
    }

    private static Action SceneBuilder(string name) =>
        Scenes.TryGetValue(name, out var build)
            ? build
            : throw new ArgumentException("Scene '" + name + "' is not registered with EngineHost.RegisterScene.");

    /// <summary>
    /// Instantiate: copies the hierarchy (fresh components, serialized fields copied, references into the
    /// hierarchy re-pointed to the copy); Awake/OnEnable run once the whole copy exists.
    /// </summary>
    internal static T Clone<T>(T original, Transform parent) where T : Object
    {
        var source = original as GameObject ?? (original as Component)?.gameObject;
        if (original == null || source == null)
        {
            throw new ArgumentException("The Object you want to instantiate is null or not a GameObject or component.");
        }
        var copies = new Dictionary<Object, Object>();
        Batch(() => Deferred(() =>
        {
            CopyHierarchy(source, parent, copies).name = source.name + "(Clone)";
            foreach (var (from, to) in copies.Where(p => p.Key is Component && !(p.Key is Transform)).ToArray())
            {
                if (from is Behaviour behaviour)
                {
                    ((Behaviour)to).Enabled = behaviour.Enabled;
                }
                CopyFields(from, to, copies);
            }
        }));
        return (T)copies[original];
    }

    private static GameObject CopyHierarchy(GameObject source, Transform parent, Dictionary<Object, Object> copies)
    {
        var copy = new GameObject(source.name) { ActiveSelf = source.ActiveSelf };
        var from = (RectTransform)source.transform;
        var to = (RectTransform)copy.transform;
        to.Link(parent);
        // Only local position, local scale and sizeDelta reach the copy, whereas Unity's
        // Instantiate copies the whole transform, rotation, anchors and pivot included.
        to.localPosition = from.localPosition;
        to.localScale = from.localScale;
        to.sizeDelta = from.sizeDelta;
        copies[source] = copy;
        copies[from] = to;
        foreach (var component in source.Components.Where(c => !(c is Transform)))
        {
            var fresh = (Component)Activator.CreateInstance(component.GetType(), true);
            Attach(copy, fresh);
            copies[component] = fresh;
        }
        foreach (var child in from.Children)
        {
            CopyHierarchy(child.gameObject, to, copies);
        }
        return copy;
    }

    /// <summary>Fields Unity serializes: public or [SerializeField], instance, not readonly or [NonSerialized].</summary>
    private static IEnumerable<FieldInfo> SerializedFields(Type type)
    {
        for (var t = type; t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component)
             && t != typeof(Object) && t != typeof(object) && t != null; t = t.BaseType)
        {
            foreach (var field in t.GetFields(Declared))
            {
                // Any struct passes IsSerializable, whether marked [Serializable] or not. Unity
                // copies only primitives, its own value types and [Serializable] structs, so a
                // field of another struct type keeps its value in a clone here but not in Unity.
                if ((field.IsPublic || field.IsDefined(typeof(SerializeField))) && !field.IsInitOnly
                    && !field.IsDefined(typeof(NonSerializedAttribute)) && IsSerializable(field.FieldType))
                {
                    yield return field;
                }
            }
        }
    }

    /// <summary>Values, strings, Unity objects, arrays and lists of those, and [Serializable] classes of the game.</summary>
    private static bool IsSerializable(Type type) =>
        type.IsValueType || type == typeof(string) || typeof(Object).IsAssignableFrom(type)
        || (type.IsArray && type.GetArrayRank() == 1 && IsSerializable(type.GetElementType()))
        || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)
            && IsSerializable(type.GetGenericArguments()[0]))
        || (type.IsClass && !type.IsAbstract && type.IsDefined(typeof(SerializableAttribute), false)
            && !typeof(Delegate).IsAssignableFrom(type) && type.Assembly != typeof(object).Assembly);

    private static void CopyFields(object from, object to, Dictionary<Object, Object> copies)
    {
        foreach (var field in SerializedFields(from.GetType()))
        {
            field.SetValue(to, CopyValue(field.GetValue(from), copies));
        }
    }

    private static object CopyValue(object value, Dictionary<Object, Object> copies)
    {
        switch (value)
        {
            // A null list, array or [Serializable] class field stays null in the clone, whereas
            // Unity's serializer gives it an empty list, an empty array or a new instance.
            case null:
            case string _:
            case ValueType _:
                return value;
            case Object reference:
                return copies.TryGetValue(reference, out var copy) ? copy : reference;
            case Array array:
                var newArray = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    newArray.SetValue(CopyValue(array.GetValue(i), copies), i);
                }
                return newArray;
            case IList list:
                var newList = (IList)Activator.CreateInstance(list.GetType());
                foreach (var item in list)
                {
                    newList.Add(CopyValue(item, copies));
                }
                return newList;
            default:
                var instance = Activator.CreateInstance(value.GetType(), true);
                CopyFields(value, instance, copies);
                return instance;
        }
    }

    private static void Fill(Component component, HashSet<Type> filling)
    {
        if (!filling.Add(component.GetType()))
        {
            return;
        }
        foreach (var field in SerializedFields(component.GetType()))
        {
            var type = field.FieldType;
            // A field named ...Prefab holds an asset, not a child: the caller sets it.
            if ((type != typeof(GameObject) && !typeof(Component).IsAssignableFrom(type)) || type.IsAbstract
                || field.Name.EndsWith("Prefab", StringComparison.OrdinalIgnoreCase)
                || (Object)field.GetValue(component) != null)
            {
                continue;
            }
            var child = new GameObject(field.Name);
            child.transform.SetParent(component.transform, false);
            field.SetValue(component, type == typeof(GameObject) ? child
                : typeof(Transform).IsAssignableFrom(type) ? child.transform : child.AddComponent(type));
            foreach (var added in child.Components.Where(c => !(c is Transform)).ToArray())
            {
                Fill(added, filling);
            }
        }
        filling.Remove(component.GetType());
    }
}
