// Stand-in for the Unity engine (UnityEngine): time, logging, application, saved preferences, JSON, resources,
// input, cameras, and plain data for rendering, audio and the editor attributes.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static int frameCount { get; private set; }
        public static float timeScale = 1;

        internal static void Advance(float seconds)
        {
            frameCount++;
            unscaledDeltaTime = seconds;
            deltaTime = seconds * timeScale;
            unscaledTime += seconds;
            time += deltaTime;
        }

        internal static void Reset()
        {
            time = deltaTime = unscaledTime = unscaledDeltaTime = 0;
            frameCount = 0;
            timeScale = 1;
        }
    }

    /// <summary>
    /// Unity's LogType also has Assert and Warning, and its numeric values differ from these.
    /// </summary>
    public enum LogType
    {
        Error,
        Log,
        Exception
    }

    public static class Debug
    {
        static void Write(string message, LogType type)
        {
            System.Console.WriteLine(type == LogType.Log ? message : type + ": " + message);
            // The stack trace passed on is always empty, where Unity supplies one.
            if (Application.logMessageReceived != null) Application.logMessageReceived(message, string.Empty, type);
        }

        public static void Log(object message) { Write(message == null ? "Null" : message.ToString(), LogType.Log); }
        /// <summary>
        /// Unity logs "Null" for a null message; here message.ToString() throws.
        /// </summary>
        public static void LogError(object message) { Write(message.ToString(), LogType.Error); }
        public static void LogException(System.Exception exception) { Write(exception.ToString(), LogType.Exception); }
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static LogCallback logMessageReceived;

        public static string persistentDataPath
        {
            get
            {
                // Unity picks a per-platform folder; this stub uses the PERSISTENT_DATA_PATH
                // variable or a save folder under the working directory.
                var path = System.Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
                return string.IsNullOrEmpty(path) ? Path.Combine(Directory.GetCurrentDirectory(), "save") : path;
            }
        }

        public static void Quit()
        {
            Debug.Log("Application.Quit");
            Engine.QuitRequested = true;
        }

        /// <summary>
        /// Only logs the URL, where Unity opens it.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }
    }

    /// <summary>Preferences in one file under persistentDataPath, read at first use and written on Save.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        static Dictionary<string, string> Values
        {
            get
            {
                if (values == null)
                {
                    values = File.Exists(FilePath)
                        ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath))
                        : new Dictionary<string, string>();
                }
                return values;
            }
        }

        internal static void Clear() { values = null; }

        static string Get(string key)
        {
            string value;
            return Values.TryGetValue(key, out value) ? value : null;
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        /// <summary>
        /// A stored value that is not an integer makes int.Parse throw, where Unity returns
        /// defaultValue for a key of another type.
        /// </summary>
        public static int GetInt(string key, int defaultValue = 0) { var v = Get(key); return v == null ? defaultValue : int.Parse(v); }
        public static void SetInt(string key, int value) { Values[key] = value.ToString(); }
        public static float GetFloat(string key, float defaultValue = 0) { var v = Get(key); return v == null ? defaultValue : float.Parse(v, System.Globalization.CultureInfo.InvariantCulture); }
        public static void SetFloat(string key, float value) { Values[key] = value.ToString("R", System.Globalization.CultureInfo.InvariantCulture); }
        public static string GetString(string key, string defaultValue = "") { return Get(key) ?? defaultValue; }
        public static void SetString(string key, string value) { Values[key] = value; }

        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
        }
    }

    /// <summary>Hands on to System.Text.Json, with fields only, as the engine serializes.</summary>
    public static class JsonUtility
    {
        /// <summary>
        /// IncludeFields covers public fields only, so private fields marked SerializeField, which
        /// Unity's JsonUtility writes, are left out.
        /// </summary>
        static readonly JsonSerializerOptions options = new JsonSerializerOptions
        {
            IncludeFields = true,
            TypeInfoResolver = new DefaultJsonTypeInfoResolver
            {
                Modifiers =
                {
                    info =>
                    {
                        if (info.Kind != JsonTypeInfoKind.Object) return;
                        for (int i = info.Properties.Count - 1; i >= 0; i--)
                        {
                            if (info.Properties[i].AttributeProvider is System.Reflection.PropertyInfo) info.Properties.RemoveAt(i);
                        }
                    }
                }
            }
        };

        public static string ToJson(object obj) { return JsonSerializer.Serialize(obj, obj.GetType(), options); }
        public static T FromJson<T>(string json) { return JsonSerializer.Deserialize<T>(json, options); }
    }

    public class TextAsset : Object
    {
        public string text { get; private set; }
        public TextAsset(string text) { this.text = text; }
    }

    public static class Resources
    {
        /// <summary>What the host registered under the path, else a file under the output's Resources/ as a TextAsset.</summary>
        public static Object Load(string path)
        {
            var obj = Engine.LoadResource(path);
            if (obj != null) return obj;
            var folder = Path.Combine(System.AppContext.BaseDirectory, "Resources");
            var dir = Path.GetDirectoryName(Path.Combine(folder, path));
            if (!Directory.Exists(dir)) return null;
            foreach (var file in Directory.GetFiles(dir, Path.GetFileName(path) + ".*"))
            {
                return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
            }
            return null;
        }

        public static T Load<T>(string path) where T : Object { return Load(path) as T; }
    }

    public enum KeyCode
    {
        Escape
    }

    public static class Input
    {
        public static int touchCount { get; set; }
        public static bool GetKeyDown(KeyCode key) { return Engine.keysDown.Contains(key); }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60;
        /// <summary>
        /// Fixed at 1920 by 1080, where Unity reports the camera's real pixel size.
        /// </summary>
        public int pixelWidth { get { return 1920; } }
        public int pixelHeight { get { return 1080; } }

        public static Camera main
        {
            get
            {
                foreach (var camera in FindObjectsOfType<Camera>())
                {
                    if (camera.enabled && camera.CompareTag("MainCamera")) return camera;
                }
                return null;
            }
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            var tan = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            var x = (position.x / pixelWidth * 2 - 1) * tan * pixelWidth / pixelHeight;
            var y = (position.y / pixelHeight * 2 - 1) * tan;
            return new Ray(transform.position, transform.rotation * new Vector3(x, y, 1));
        }
    }

    public class Canvas : Behaviour
    {
        public static void ForceUpdateCanvases() {}
    }

    public class CanvasGroup : Component
    {
        public float alpha = 1;
    }

    public class Material : Object {}

    public class Renderer : Component
    {
        public Material material;
    }

    public class MeshRenderer : Renderer {}

    public class Sprite : Object {}

    public class Texture2D : Object {}

    public class ParticleSystem : Component
    {
        public void Play() {}
        public void Clear() {}
    }

    public class Animator : Behaviour
    {
        public void Play(string stateName) {}
    }

    public class AudioClip : Object
    {
        public float length = 1;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float volume = 1;
        bool playing;
        float startedAt;

        /// <summary>
        /// Playback is only timed: it counts as over once clip.length seconds of unscaled time
        /// pass, and no sound plays.
        /// </summary>
        public bool isPlaying { get { return playing && clip != null && (loop || Time.unscaledTime < startedAt + clip.length); } }

        public void Play()
        {
            playing = true;
            startedAt = Time.unscaledTime;
        }

        public void Stop() { playing = false; }
    }

    [System.AttributeUsage(System.AttributeTargets.Field)]
    public sealed class SerializeField : System.Attribute {}

    public sealed class HideInInspector : System.Attribute {}

    public sealed class HeaderAttribute : System.Attribute
    {
        public HeaderAttribute(string header) {}
    }

    public sealed class ContextMenu : System.Attribute
    {
        public ContextMenu(string itemName) {}
    }
}
