// Stand-in for Unity's Debug, Application, JsonUtility, Input, Gizmos, LayerMask, BoxCollider, SceneManager and the editor attributes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        public static void Log(object message) { Write(LogType.Log, message); }
        public static void LogWarning(object message) { Write(LogType.Warning, message); }
        public static void LogError(object message) { Write(LogType.Error, message); }
        public static void LogException(Exception exception) { Write(LogType.Exception, exception); }

        /// <summary>
        /// Messages go to standard output, prefixed with their type except plain logs, and the
        /// stack trace handed to logMessageReceived is always empty, where Unity passes the call
        /// stack.
        /// </summary>
        private static void Write(LogType type, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            Console.WriteLine((type == LogType.Log ? "" : type + ": ") + text);
            Application.Raise(text, type);
        }
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;
        public static bool isPlaying { get { return true; } }
        public static string dataPath { get; set; } = AppContext.BaseDirectory;
        public static string persistentDataPath { get; set; } = System.IO.Path.GetTempPath();
        /// <summary>What the program asked of the host: set by Quit and OpenURL, read by the host.</summary>
        public static bool QuitRequested { get; private set; }
        public static string LastOpenedURL { get; private set; }

        internal static void Raise(string text, LogType type) { logMessageReceived?.Invoke(text, "", type); }
        /// <summary>
        /// Quit and OpenURL only record the request for the host to read, where Unity quits the
        /// player or opens the URL.
        /// </summary>
        public static void Quit() { QuitRequested = true; }
        public static void OpenURL(string url) { LastOpenedURL = url; }
        internal static void Reset() { QuitRequested = false; LastOpenedURL = null; dataPath = AppContext.BaseDirectory; }
    }

    public static class Resources
    {
        /// <summary>Every live object of a type, inactive ones included.</summary>
        public static T[] FindObjectsOfTypeAll<T>() where T : Object
        {
            // Only components of GameObjects in the scene are searched, so GameObjects,
            // ScriptableObjects and assets are never found, unlike Unity.
            return Host.Scene.SelectMany(g => g.components).OfType<T>().ToArray();
        }
    }

    public static class JsonUtility
    {
        private static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

        /// <summary>
        /// System.Text.Json fills public fields and public properties but never private fields
        /// marked SerializeField, while Unity's JsonUtility fills such fields and ignores
        /// properties.
        /// </summary>
        public static T FromJson<T>(string json) { return JsonSerializer.Deserialize<T>(json, options); }
    }

    public enum KeyCode
    {
        None = 0, A = 97, B = 98, M = 109, P = 112, KeypadMinus = 269, KeypadPlus = 270,
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();

        public static bool GetKey(KeyCode key) { return held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }

        /// <summary>The host presses a key: GetKeyDown answers true until the end of the next frame.</summary>
        public static void Press(KeyCode key) { held.Add(key); down.Add(key); }
        public static void Release(KeyCode key) { held.Remove(key); }
        internal static void EndFrame() { down.Clear(); }
        internal static void Clear() { held.Clear(); down.Clear(); Application.Reset(); }
    }

    /// <summary>Records what is drawn, as the editor's scene view would show it.</summary>
    public static class Gizmos
    {
        public struct Drawn
        {
            public string shape;
            public Vector3 center;
            public Vector3 size;
            public Color color;
            public Matrix4x4 matrix;
        }

        public static readonly List<Drawn> Drawings = new List<Drawn>();
        public static Color color { get; set; } = Color.white;
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

        public static void DrawSphere(Vector3 center, float radius) { Record("sphere", center, new Vector3(radius, radius, radius)); }
        public static void DrawCube(Vector3 center, Vector3 size) { Record("cube", center, size); }

        private static void Record(string shape, Vector3 center, Vector3 size)
        {
            Drawings.Add(new Drawn { shape = shape, center = center, size = size, color = color, matrix = matrix });
        }
    }

    public struct LayerMask
    {
        private static readonly string[] builtIn = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
        /// <summary>The project's layer names by number, as the project settings hold them; the host may add more.</summary>
        public static readonly Dictionary<string, int> Layers = new Dictionary<string, int>();

        public int value;

        public static int NameToLayer(string layerName)
        {
            int index = Array.IndexOf(builtIn, layerName);
            if (index >= 0 && layerName != "") return index;
            return Layers.TryGetValue(layerName, out var layer) ? layer : -1;
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (var n in layerNames) { int l = NameToLayer(n); if (l >= 0) mask |= 1 << l; }
            return mask;
        }

        public static implicit operator int(LayerMask mask) { return mask.value; }
        public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        /// <summary>The world axis-aligned box that holds the collider.</summary>
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

        public virtual Vector3 ClosestPoint(Vector3 position) { return transform.position; }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public Vector3 size { get; set; } = Vector3.one;

        public override Bounds bounds
        {
            get
            {
                var result = new Bounds(transform.TransformPoint(center), Vector3.zero);
                for (int corner = 0; corner < 8; corner++)
                {
                    var offset = new Vector3(corner % 2 == 0 ? -0.5f : 0.5f, corner / 2 % 2 == 0 ? -0.5f : 0.5f, corner / 4 == 0 ? -0.5f : 0.5f);
                    result.Encapsulate(transform.TransformPoint(center + Vector3.Scale(size, offset)));
                }
                return result;
            }
        }

        public override Vector3 ClosestPoint(Vector3 position)
        {
            Vector3 local = transform.InverseTransformPoint(position) - center;
            Vector3 half = size * 0.5f;
            local = new Vector3(Mathf.Clamp(local.x, -half.x, half.x), Mathf.Clamp(local.y, -half.y, half.y), Mathf.Clamp(local.z, -half.z, half.z));
            return transform.TransformPoint(center + local);
        }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class SpaceAttribute : Attribute { }
    /// <summary>
    /// These constructors drop their arguments, while Unity's attributes keep them in public fields
    /// such as tooltip, min and max.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)] public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Method)] public sealed class ContextMenu : Attribute { public ContextMenu(string itemName) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class DisallowMultipleComponent : Attribute { }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public RequireComponent(Type type) { m_Type0 = type; }
        public Type m_Type0;
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
        public int order { get; set; }
    }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field)] public sealed class FormerlySerializedAsAttribute : Attribute { public FormerlySerializedAsAttribute(string oldName) { } }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() { return new Scene { name = Host.ActiveSceneName }; }
    }
}
