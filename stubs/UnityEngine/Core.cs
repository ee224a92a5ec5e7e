// Stand-in for UnityEngine's value types and static services: vectors, colours, Time, Input,
// Screen, Debug, PlayerPrefs (kept in a file), Application, SystemInfo, JsonUtility, attributes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 zero { get { return new Vector2(0, 0); } }
        public static Vector2 up { get { return new Vector2(0, 1); } }
        public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
        public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }
        public static Vector2 operator *(Vector2 a, float d) { return new Vector2(a.x * d, a.y * d); }
        public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0); }
        public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
        /// <summary>
        /// Components print in the current culture with no fixed count of decimals, where Unity
        /// prints each with a fixed count of decimals.
        /// </summary>
        public override string ToString() { return "(" + x + ", " + y + ")"; }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
        public static Vector3 one { get { return new Vector3(1, 1, 1); } }
        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
        public static Vector3 Scale(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) { return a + (b - a) * t; }
        /// <summary>
        /// Components must match exactly here, where Unity's Vector3 == treats vectors closer than
        /// about 1e-5 as equal.
        /// </summary>
        public static bool operator ==(Vector3 a, Vector3 b) { return a.x == b.x && a.y == b.y && a.z == b.z; }
        public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }
        public override bool Equals(object o) { return o is Vector3 v && v == this; }
        public override int GetHashCode() { return (x, y, z).GetHashCode(); }
        public override string ToString() { return "(" + x + ", " + y + ", " + z + ")"; }
    }

    public struct Vector4
    {
        public float x, y, z, w;
        public Vector4(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
    }

    public struct Quaternion
    {
        public float x, y, z, w;
        public static Quaternion identity { get { return new Quaternion { w = 1 }; } }
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white { get { return new Color(1, 1, 1, 1); } }
        public static Color black { get { return new Color(0, 0, 0, 1); } }
        public static Color gray { get { return new Color(0.5f, 0.5f, 0.5f, 1); } }
        public static Color Lerp(Color a, Color b, float t)
        {
            return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
        }
        /// <summary>
        /// Colours are compared exactly here, where Unity compares them through Vector4, whose ==
        /// allows a small difference.
        /// </summary>
        public static bool operator ==(Color x, Color y) { return x.r == y.r && x.g == y.g && x.b == y.b && x.a == y.a; }
        public static bool operator !=(Color x, Color y) { return !(x == y); }
        public override bool Equals(object o) { return o is Color c && c == this; }
        public override int GetHashCode() { return (r, g, b, a).GetHashCode(); }
        /// <summary>
        /// Prints #RRGGBBAA here, where Unity prints RGBA(...) with each component as a decimal.
        /// </summary>
        public override string ToString() { return "#" + ColorUtility.ToHtmlStringRGBA(this); }
    }

    public static class ColorUtility
    {
        public static bool TryParseHtmlString(string htmlString, out Color color)
        {
            color = Color.white;
            // Only a string starting with '#' parses here, where Unity also accepts colour names
            // such as red.
            if (string.IsNullOrEmpty(htmlString) || htmlString[0] != '#') return false;
            string hex = htmlString.Substring(1);
            if (hex.Length == 3 || hex.Length == 4)
            {
                var sb = new StringBuilder();
                foreach (char ch in hex) sb.Append(ch).Append(ch);
                hex = sb.ToString();
            }
            if (hex.Length != 6 && hex.Length != 8) return false;
            if (!uint.TryParse(hex, System.Globalization.NumberStyles.HexNumber, null, out uint v)) return false;
            if (hex.Length == 6) v = (v << 8) | 0xFF;
            color = new Color(((v >> 24) & 0xFF) / 255f, ((v >> 16) & 0xFF) / 255f, ((v >> 8) & 0xFF) / 255f, (v & 0xFF) / 255f);
            return true;
        }
        public static string ToHtmlStringRGBA(Color c)
        {
            Func<float, int> b = f => (int)Math.Round(Math.Max(0, Math.Min(1, f)) * 255);
            return string.Format("{0:X2}{1:X2}{2:X2}{3:X2}", b(c.r), b(c.g), b(c.b), b(c.a));
        }
    }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }

    public struct Bounds
    {
        public Vector3 center, size;
        public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }
    }

    public struct Resolution
    {
        public int width, height, refreshRate;
        public override string ToString() { return width + " x " + height; }
    }

    public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation }
    public enum KeyCode { None, Escape, Return, Space, Mouse0 }

    public static class Screen
    {
        public static int width = 1080;
        public static int height = 1920;
        public static Resolution currentResolution { get { return new Resolution { width = width, height = height, refreshRate = 60 }; } }
        public static ScreenOrientation orientation = ScreenOrientation.Portrait;
        public static bool autorotateToPortrait = true, autorotateToPortraitUpsideDown, autorotateToLandscapeLeft, autorotateToLandscapeRight;
    }

    public static class Time
    {
        public static float time { get; internal set; }
        /// <summary>
        /// fixedTime equals time here, where Unity advances it in fixed-timestep steps.
        /// </summary>
        public static float fixedTime { get { return time; } }
        public static float deltaTime { get; internal set; }
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        public static Vector3 mousePosition;
        internal static void Press(KeyCode key) { pressed.Add(key); }
        internal static void NextFrame() { down.Clear(); down.UnionWith(pressed); pressed.Clear(); }
        internal static void Reset() { pressed.Clear(); down.Clear(); mousePosition = Vector3.zero; }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
    }

    public static class Mathf
    {
        public const float PI = (float)Math.PI;
        public static float Clamp01(float v) { return v < 0 ? 0 : v > 1 ? 1 : v; }
        public static float Sin(float v) { return (float)Math.Sin(v); }
        public static float Pow(float a, float b) { return (float)Math.Pow(a, b); }
    }

    public static class Random
    {
        static readonly System.Random rng = new System.Random();
        /// <summary>
        /// NextDouble stays below 1, so max is never returned, where Unity's float Range can return
        /// max.
        /// </summary>
        public static float Range(float min, float max) { return min + (float)rng.NextDouble() * (max - min); }
        public static int Range(int min, int max) { return max <= min ? min : rng.Next(min, max); }
    }

    public static class Debug
    {
        public static void Log(object message) { EngineHost.Print(message == null ? "Null" : message.ToString()); }
        public static void LogWarning(object message) { EngineHost.Print("Warning: " + message); }
        public static void LogError(object message) { EngineHost.Print("Error: " + message); }
        public static void LogException(Exception e) { EngineHost.LogException(e); }
    }

    /// <summary>Values kept in playerprefs.json under Application.persistentDataPath, saved on every change.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;
        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }
        static Dictionary<string, object> Values
        {
            get
            {
                if (values == null)
                    values = File.Exists(FilePath)
                        ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath)) ?? new Dictionary<string, object>()
                        : new Dictionary<string, object>();
                return values;
            }
        }
        internal static void Reload() { values = null; }
        /// <summary>
        /// Each change writes the file at once, where Unity writes PlayerPrefs on Save or on quit.
        /// </summary>
        static void Set(string key, object value) { Values[key] = value; Save(); }
        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values));
        }
        public static void SetString(string key, string value) { Set(key, value); }
        public static void SetInt(string key, int value) { Set(key, value); }
        /// <summary>
        /// A number stored under the key comes back as text here, where Unity's GetString gives the
        /// default for a key holding an int.
        /// </summary>
        public static string GetString(string key, string defaultValue = "") { return Values.TryGetValue(key, out object v) && v != null ? v.ToString() : defaultValue; }
        public static int GetInt(string key, int defaultValue = 0) { return Values.TryGetValue(key, out object v) && v != null && !(v is string) ? Convert.ToInt32(v) : defaultValue; }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { if (Values.Remove(key)) Save(); }
    }

    public static class Application
    {
        /// <summary>The environment variable that names the data folder.</summary>
        public const string DataPathVariable = "GAME_DATA_PATH";
        public static string persistentDataPath
        {
            get
            {
                string p = Environment.GetEnvironmentVariable(DataPathVariable);
                return string.IsNullOrEmpty(p) ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "GameClient") : p;
            }
        }
        /// <summary>The StreamingAssets folder beside the program.</summary>
        public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }
        public static string version = "1.0.0";
        public static string identifier = "com.example.chatstory";
        public static void OpenURL(string url) { EngineHost.Print("OpenURL: " + url); }
        public static void Quit() { EngineHost.Print("Application.Quit"); EngineHost.QuitRequested = true; }

        public delegate void AdvertisingIdentifierCallback(string advertisingId, bool trackingEnabled, string errorMsg);
        /// <summary>Answers on the next frame with the device stand-in's id.</summary>
        public static bool RequestAdvertisingIdentifierAsync(AdvertisingIdentifierCallback callback)
        {
            EngineHost.NextFrame(() => callback(SystemInfo.deviceUniqueIdentifier, true, null));
            return true;
        }
    }

    public static class SystemInfo
    {
        public static string deviceModel { get { return "Stand-in device"; } }
        /// <summary>A stable id of this machine.</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                string seed = File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : Environment.MachineName;
                byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes(seed));
                return Convert.ToHexString(hash, 0, 16).ToLowerInvariant();
            }
        }
    }

    public static class JsonUtility
    {
        /// <summary>
        /// Newtonsoft reads and writes public properties and dictionaries, and skips private fields
        /// marked SerializeField. Unity's JsonUtility uses only serializable fields, including
        /// those private ones.
        /// </summary>
        public static T FromJson<T>(string json) { return JsonConvert.DeserializeObject<T>(json); }
        public static string ToJson(object obj) { return ToJson(obj, false); }
        public static string ToJson(object obj, bool prettyPrint) { return JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None); }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
}
