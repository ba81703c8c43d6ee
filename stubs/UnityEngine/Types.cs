// Stand-in for the Unity engine (UnityEngine.dll): value types, math, time, logging, application,
// player prefs, resources, assets, audio and input.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine;

public struct Vector2
{
    public float x;
    public float y;

    public Vector2(float x, float y)
    {
        this.x = x;
        this.y = y;
    }

    public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
    public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
    public override bool Equals(object other) => other is Vector2 v && x.Equals(v.x) && y.Equals(v.y);
    public override int GetHashCode() => HashCode.Combine(x, y);
    public override string ToString() => Format.Of("({0:F2}, {1:F2})", x, y);
}

public struct Vector3
{
    public float x;
    public float y;
    public float z;

    public Vector3(float x, float y, float z)
    {
        this.x = x;
        this.y = y;
        this.z = z;
    }

    public Vector3(float x, float y) : this(x, y, 0)
    {
    }

    public static Vector3 one => new Vector3(1, 1, 1);

    public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
    public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);

    public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Mathf.Clamp01(t);
    public override bool Equals(object other) => other is Vector3 v && x.Equals(v.x) && y.Equals(v.y) && z.Equals(v.z);
    public override int GetHashCode() => HashCode.Combine(x, y, z);
    public override string ToString() => Format.Of("({0:F2}, {1:F2}, {2:F2})", x, y, z);
}

public struct Color
{
    public float r;
    public float g;
    public float b;
    public float a;

    public Color(float r, float g, float b, float a)
    {
        this.r = r;
        this.g = g;
        this.b = b;
        this.a = a;
    }

    public static Color white => new Color(1, 1, 1, 1);

    public static bool operator ==(Color x, Color y)
    {
        float dr = x.r - y.r, dg = x.g - y.g, db = x.b - y.b, da = x.a - y.a;
        return dr * dr + dg * dg + db * db + da * da < 9.99999944E-11f;
    }

    public static bool operator !=(Color x, Color y) => !(x == y);
    public override bool Equals(object other) => other is Color c && r.Equals(c.r) && g.Equals(c.g) && b.Equals(c.b) && a.Equals(c.a);
    public override int GetHashCode() => HashCode.Combine(r, g, b, a);
    public override string ToString() => Format.Of("RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
}

public struct Rect
{
    public Rect(float x, float y, float width, float height)
    {
        this.x = x;
        this.y = y;
        this.width = width;
        this.height = height;
    }

    public float x { get; set; }
    public float y { get; set; }
    public float width { get; set; }
    public float height { get; set; }

    public Vector2 position
    {
        get => new Vector2(x, y);
        set
        {
            x = value.x;
            y = value.y;
        }
    }

    public Vector2 center => new Vector2(x + width / 2, y + height / 2);

    public bool Contains(Vector2 point)
    {
        // Negative widths and heights are normalised here. Unity's Contains(Vector2) tests against
        // x and x + width directly, so it returns false for an inverted rect.
        float xMin = Math.Min(x, x + width), yMin = Math.Min(y, y + height);
        return point.x >= xMin && point.x < xMin + Math.Abs(width)
            && point.y >= yMin && point.y < yMin + Math.Abs(height);
    }

    public override string ToString() =>
        Format.Of("(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", x, y, width, height);
}

internal static class Format
{
    public static string Of(string format, params object[] args) =>
        string.Format(CultureInfo.InvariantCulture, format, args);
}

public static class Mathf
{
    public const float PI = MathF.PI;

    public static float Clamp01(float value) => Clamp(value, 0f, 1f);
    public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
    public static int Clamp(int value, int min, int max) => value < min ? min : value > max ? max : value;
    public static float Sin(float f) => MathF.Sin(f);
    public static int CeilToInt(float f) => (int)Math.Ceiling(f);
    public static int RoundToInt(float f) => (int)Math.Round(f);
    public static float Min(float a, float b) => a < b ? a : b;
    public static float Abs(float f) => Math.Abs(f);
}

public static class Random
{
    private static readonly System.Random Generator = new System.Random();

    /// <summary>An int in [min, max); min when max &lt;= min.</summary>
    public static int Range(int minInclusive, int maxExclusive) =>
        maxExclusive <= minInclusive ? minInclusive : Generator.Next(minInclusive, maxExclusive);

    public static float Range(float minInclusive, float maxInclusive) =>
        minInclusive + (float)Generator.NextDouble() * (maxInclusive - minInclusive);
}

public static class Time
{
    /// <summary>Game time of the current frame, in seconds (kept in double, so it does not drift).</summary>
    internal static double Now;

    public static float deltaTime { get; internal set; }
}

public static class Debug
{
    public static void Log(object message)
    {
        string line = message?.ToString() ?? "Null";
        Console.WriteLine(line);
        lock (EngineHost.Log)
        {
            EngineHost.Log.Add(line);
        }
    }
}

public static class Application
{
    public static string persistentDataPath
    {
        get
        {
            // PERSISTENT_DATA_PATH overrides the path when set. Unity's path is fixed by the
            // platform and the project.
            string path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
            if (string.IsNullOrEmpty(path))
            {
                path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile),
                    ".local", "share", "BitcoinDealer");
            }
            Directory.CreateDirectory(path);
            return path;
        }
    }

    /// <summary>
    /// Only logs the URL. Unity opens it.
    /// </summary>
    public static void OpenURL(string url) => Debug.Log("OpenURL: " + url);
}

/// <summary>Kept in memory; written as JSON to PlayerPrefs.json under persistentDataPath by Save.</summary>
public static class PlayerPrefs
{
    private static string _file;
    private static Dictionary<string, string> _values;

    private static Dictionary<string, string> Values
    {
        get
        {
            string file = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
            if (_values == null || file != _file)
            {
                _file = file;
                _values = File.Exists(file)
                    ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file))
                    : new Dictionary<string, string>();
            }
            return _values;
        }
    }

    public static string GetString(string key, string defaultValue = "") =>
        Values.TryGetValue(key, out var value) ? value : defaultValue;

    public static void SetString(string key, string value) => Values[key] = value ?? "";

    public static void Save()
    {
        var values = Values;
        File.WriteAllText(_file, JsonSerializer.Serialize(values));
    }

    internal static void DropCache() => _values = null;
}

public static class Resources
{
    private static readonly Dictionary<(Type, string), Object> Loaded = new Dictionary<(Type, string), Object>();

    /// <summary>
    /// A TextAsset is read from Resources/&lt;path&gt;.* beside the running assembly (null when missing);
    /// any other asset type is a blank placeholder named by the path. Repeated loads return the same asset.
    /// </summary>
    public static T Load<T>(string path) where T : Object
    {
        if (!Loaded.TryGetValue((typeof(T), path), out var asset))
        {
            asset = typeof(T).IsAssignableFrom(typeof(TextAsset)) ? ReadText(path) : (Object)Activator.CreateInstance(typeof(T), true);
            if (asset is null)
            {
                return null;
            }
            asset.name ??= path;
            Loaded[(typeof(T), path)] = asset;
        }
        return (T)asset;
    }

    private static TextAsset ReadText(string path)
    {
        string full = Path.Combine(AppContext.BaseDirectory, "Resources", path);
        string directory = Path.GetDirectoryName(full);
        string fileName = Path.GetFileName(full);
        string file = Directory.Exists(directory)
            ? Array.Find(Directory.GetFiles(directory, fileName + ".*"), f => Path.GetFileNameWithoutExtension(f) == fileName)
            : null;
        return file == null ? null : new TextAsset { name = fileName, text = File.ReadAllText(file) };
    }

    internal static void DropCache() => Loaded.Clear();
}

public class TextAsset : Object
{
    public string text { get; internal set; }
}

public sealed class Sprite : Object
{
    private Sprite()
    {
    }
}

public sealed class AudioClip : Object
{
    private AudioClip()
    {
    }
}

public class AudioSource : Behaviour
{
    /// <summary>
    /// Only logs the clip name and plays no sound, unlike Unity.
    /// </summary>
    public void PlayOneShot(AudioClip clip) => Debug.Log("PlayOneShot: " + (clip == null ? "null" : clip.name));
}

/// <summary>Mouse state, set by EngineHost.SetMouse and applied at the start of the next frame.</summary>
public static class Input
{
    internal static bool Held;
    internal static bool WasHeld;

    public static Vector3 mousePosition { get; internal set; }
    /// <summary>
    /// Only button 0 is reported; buttons 1 and 2 always give false, whereas Unity also reports
    /// those buttons.
    /// </summary>
    public static bool GetMouseButtonDown(int button) => button == 0 && Held && !WasHeld;
    public static bool GetMouseButtonUp(int button) => button == 0 && !Held && WasHeld;
}

[AttributeUsage(AttributeTargets.Field)]
public sealed class SerializeField : Attribute
{
}

[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
public class TooltipAttribute : Attribute
{
    public readonly string tooltip;

    public TooltipAttribute(string tooltip)
    {
        this.tooltip = tooltip;
    }
}

[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
public sealed class RequireComponent : Attribute
{
    internal readonly Type Required;

    public RequireComponent(Type requiredComponent)
    {
        Required = requiredComponent;
    }
}
