// Stand-in for the Unity engine's services (outside code, not the real engine): time, logging, input, resources,
// rendering and audio components that only keep what they are told, the camera's screen mapping and the device id.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public static class Time
    {
        internal static double _time;
        internal static double _realTime;

        public static float time { get { return (float)_time; } }
        public static float realtimeSinceStartup { get { return (float)_realTime; } }
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; internal set; }
    }

    public enum LogType
    {
        Error,
        Assert,
        Warning,
        Log,
        Exception,
    }

    public static class Debug
    {
        private static void Write(string text, LogType type)
        {
            Console.WriteLine("[" + type + "] " + text);
            Application.Raise(text, type);
        }

        public static void Log(object message) { Write(message + "", LogType.Log); }
        public static void LogWarning(object message) { Write(message + "", LogType.Warning); }
        public static void LogError(object message) { Write(message + "", LogType.Error); }
        public static void LogException(Exception exception) { Write(exception.ToString(), LogType.Exception); }

        /// <summary>
        /// Draws nothing in this stub, unlike Unity, which shows the ray in the editor's Scene view
        /// for the given duration.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration)
        {
        }
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        /// <summary>The host may point this elsewhere (tests use a temporary folder).</summary>
        public static string persistentDataPath { get; set; } =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "SwordsmanGame");

        internal static void Raise(string text, LogType type)
        {
            // The stack trace passed on is always empty in this stub, while Unity passes the trace
            // of the logging call.
            logMessageReceived?.Invoke(text, string.Empty, type);
        }
    }

    public static class SystemInfo
    {
        /// <summary>A hash of this machine's id, stable across runs.</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                var id = new[] { "/etc/machine-id", "/var/lib/dbus/machine-id" }.Where(File.Exists).Select(File.ReadAllText).FirstOrDefault()
                         ?? Environment.MachineName;
                return Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(id.Trim()))).ToLowerInvariant();
            }
        }
    }

    public enum KeyCode
    {
        Mouse0 = 323,
    }

    public struct Touch
    {
        public Vector2 position;
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> Held = new HashSet<KeyCode>();

        public static Touch[] touches { get; set; } = new Touch[0];

        public static bool GetKey(KeyCode key) { return Held.Contains(key); }

        /// <summary>Host side: press or release a key or the mouse button.</summary>
        public static void SetKey(KeyCode key, bool down)
        {
            if (down) Held.Add(key);
            else Held.Remove(key);
        }
    }

    public class TextAsset : Object
    {
        public byte[] bytes;

        public TextAsset(byte[] bytes)
        {
            this.bytes = bytes;
        }

        public string text { get { return Encoding.UTF8.GetString(bytes); } }
    }

    public static class Resources
    {
        private static readonly Dictionary<string, Object> Registered = new Dictionary<string, Object>();

        /// <summary>Host side: the scene's assets, as Unity's Resources folders would hold them.</summary>
        public static void Register(string path, Object asset)
        {
            Registered[path] = asset;
        }

        internal static void Clear()
        {
            Registered.Clear();
        }

        /// <summary>A registered asset, that component of a registered prefab, or a file shipped under Resources.</summary>
        public static T Load<T>(string path) where T : Object
        {
            if (Registered.TryGetValue(path, out var asset))
            {
                if (asset is T t) return t;
                if (asset is GameObject go && typeof(Component).IsAssignableFrom(typeof(T))) return go.GetComponent<T>();
                return null;
            }
            var file = new[] { ".bytes", ".txt", "" }.Select(ext => Path.Combine(AppContext.BaseDirectory, "Resources", path + ext)).FirstOrDefault(File.Exists);
            return file != null ? new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) } as T : null;
        }
    }

    public class Renderer : Component
    {
        public string sortingLayerName = "Default";
    }

    public class SpriteRenderer : Renderer
    {
        public Color color = Color.white;
    }

    /// <summary>Keeps the triggers and integers it is given; plays nothing.</summary>
    public class Animator : Behaviour
    {
        public float speed = 1f;
        public bool logWarnings = true;
        [NonSerialized] public readonly List<string> Triggers = new List<string>();
        [NonSerialized] private readonly Dictionary<string, int> _integers = new Dictionary<string, int>();

        public void SetTrigger(string name)
        {
            if (!Triggers.Contains(name)) Triggers.Add(name);
        }

        public void ResetTrigger(string name) { Triggers.Remove(name); }
        public void SetInteger(string name, int value) { _integers[name] = value; }
    }

    public class AudioClip : Object
    {
        public AudioClip(string name)
        {
            this.name = name;
        }
    }

    /// <summary>Keeps the clips it was asked to play; makes no sound.</summary>
    public class AudioSource : Behaviour
    {
        [NonSerialized] public readonly List<AudioClip> Played = new List<AudioClip>();

        public void PlayOneShot(AudioClip audioClip) { Played.Add(audioClip); }
    }

    /// <summary>An orthographic camera: a screen point maps to the world point under it.</summary>
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public int pixelWidth = 960;
        public int pixelHeight = 640;

        public Ray ScreenPointToRay(Vector3 position)
        {
            // Only the camera's position and orthographic size count here: its rotation is ignored
            // and the ray always points along world +z, whereas Unity aims the ray along the
            // camera's own forward axis.
            float unitsPerPixel = 2 * orthographicSize / pixelHeight;
            var offset = new Vector3((position.x - pixelWidth * 0.5f) * unitsPerPixel, (position.y - pixelHeight * 0.5f) * unitsPerPixel, 0);
            return new Ray(transform.position + offset, Vector3.forward);
        }
    }
}
