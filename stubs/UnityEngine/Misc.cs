// Stand-in for the Unity engine (UnityEngine, UnityEngine.SceneManagement): Time, Debug, Application, Screen, Input, Camera, assets, Resources, JsonUtility, attributes, scenes.
using System;
using System.IO;
using LitJson;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get { return (float)Engine.deltaTime; } }
        public static float timeScale { get { return Engine.timeScale; } set { Engine.timeScale = value; } }
        public static float realtimeSinceStartup { get { return (float)Engine.unscaledTime; } }
    }

    public enum LogType
    {
        Error,
        Assert,
        Log,
        Exception
    }

    public static class Debug
    {
        public static void Log(object message) { Write(LogType.Log, message, ""); }

        public static void LogError(object message) { Write(LogType.Error, message, Environment.StackTrace); }

        // Also kept in Engine.Exceptions, so tests see exceptions that a stand-in caught and logged.
        public static void LogException(Exception exception)
        {
            lock (Engine.Exceptions) Engine.Exceptions.Add(exception);
            if (Engine.LogToConsole) Console.Out.WriteLine("[Exception] " + exception);
            Application.Raise(exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "", LogType.Exception);
        }

        static void Write(LogType type, object message, string stackTrace)
        {
            string text = message == null ? "Null" : message.ToString();
            if (Engine.LogToConsole) Console.Out.WriteLine("[" + type + "] " + text);
            Application.Raise(text, stackTrace, type);
        }
    }

    public enum RuntimePlatform
    {
        IPhonePlayer = 8,
        Android = 11
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;
        public static event LogCallback logMessageReceivedThreaded;

        static string persistent;

        public static RuntimePlatform platform = RuntimePlatform.Android;
        public static string version = "1.0.0";

        /// <summary>
        /// Unity's persistentDataPath is read-only; here it can be set, and it otherwise defaults
        /// to a folder under the system temp path, created on first read.
        /// </summary>
        public static string persistentDataPath
        {
            get { return persistent ?? (persistent = Folder("persistent")); }
            set { persistent = value; }
        }

        static string Folder(string name)
        {
            string path = Path.Combine(Path.GetTempPath(), "unity-standin", name);
            Directory.CreateDirectory(path);
            return path;
        }

        public static void Quit() { Engine.QuitRequested = true; }

        internal static void ResetDefaults()
        {
            logMessageReceived = null;
            logMessageReceivedThreaded = null;
            platform = RuntimePlatform.Android;
            version = "1.0.0";
        }

        // A failing log handler is written to the console only (logging it again could loop).
        internal static void Raise(string condition, string stackTrace, LogType type)
        {
            foreach (var handler in new[] { logMessageReceivedThreaded, logMessageReceived })
            {
                if (handler == null) continue;
                try
                {
                    handler(condition, stackTrace, type);
                }
                catch (Exception e)
                {
                    lock (Engine.Exceptions) Engine.Exceptions.Add(e);
                    Console.Out.WriteLine("[Exception] in a log handler: " + e);
                }
            }
        }
    }

    public enum ScreenOrientation
    {
        Portrait = 1,
        LandscapeLeft = 3
    }

    public sealed class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        public static int width, height, sleepTimeout;
        public static float dpi;
        public static ScreenOrientation orientation;

        static Screen() { ResetDefaults(); }

        internal static void ResetDefaults()
        {
            width = 1334;
            height = 750;
            dpi = 320f;
            sleepTimeout = SleepTimeout.SystemSetting;
            orientation = ScreenOrientation.LandscapeLeft;
        }
    }

    public enum KeyCode
    {
        Escape = 27
    }

    public static class Input
    {
        public static LocationService location { get; internal set; } = new LocationService();

        public static bool GetKeyUp(KeyCode key) { return Engine.IsKey(key); }
    }

    public enum LocationServiceStatus
    {
        Stopped,
        Initializing,
        Running,
        Failed
    }

    public struct LocationInfo
    {
        public float latitude, longitude, altitude;
    }

    // What the device gives is set by Engine.SetLocation.
    public class LocationService
    {
        LocationInfo data;

        public bool isEnabledByUser { get; private set; }
        public LocationServiceStatus status { get; private set; }
        public LocationInfo lastData { get { return data; } }

        internal void Set(bool enabledByUser, float latitude, float longitude, float altitude)
        {
            isEnabledByUser = enabledByUser;
            data = new LocationInfo { latitude = latitude, longitude = longitude, altitude = altitude };
        }

        /// <summary>
        /// Status jumps straight to Running or Failed, with no Initializing phase as on a Unity
        /// device.
        /// </summary>
        public void Start() { status = isEnabledByUser ? LocationServiceStatus.Running : LocationServiceStatus.Failed; }

        public void Stop() { status = LocationServiceStatus.Stopped; }
    }

    // A plain linear mapping: 100 screen pixels per world unit, world origin at the screen's centre.
    public class Camera : Behaviour
    {
        public static Camera main { get { return Engine.MainCamera(); } }

        public Vector3 WorldToScreenPoint(Vector3 p) { return new Vector3(p.x * 100f + Screen.width / 2f, p.y * 100f + Screen.height / 2f, p.z); }

        public Vector3 ScreenToWorldPoint(Vector3 p) { return new Vector3((p.x - Screen.width / 2f) / 100f, (p.y - Screen.height / 2f) / 100f, p.z); }
    }

    [RequireComponent(typeof(RectTransform))]
    public class Canvas : Behaviour
    {
        /// <summary>
        /// The body is empty here, whereas Unity recalculates the layout of all canvases.
        /// </summary>
        public static void ForceUpdateCanvases()
        {
        }
    }

    public class Renderer : Component
    {
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
    }

    public class AudioClip : Object
    {
        public float length { get; set; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool mute, loop;
        bool playing;
        double playStart;

        // Playing from Play() until Stop(), or until the clip's length has passed (unscaled time).
        public bool isPlaying
        {
            get { return playing && (loop || clip == null || clip.length <= 0f || Engine.unscaledTime - playStart < clip.length); }
        }

        public void Play()
        {
            playing = true;
            playStart = Engine.unscaledTime;
        }

        public void Stop() { playing = false; }
    }

    public class Texture : Object
    {
        public int width, height;
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        /// <summary>
        /// Nothing is decoded here: the method returns true for any non-empty data and leaves width
        /// and height unchanged, whereas Unity decodes PNG or JPG data and resizes the texture to
        /// match.
        /// </summary>
        public bool LoadImage(byte[] data) { return data != null && data.Length > 0; }
    }

    public class Sprite : Object
    {
        /// <summary>
        /// The rect and pivot are ignored and no texture is kept; only the texture's name carries
        /// over to the sprite.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { name = texture != null ? texture.name : "" };
        }
    }

    public enum FontStyle
    {
        Normal
    }

    public struct CharacterInfo
    {
        public int advance;
    }

    // Every character is half the size wide below 128 and the full size wide from 128 on.
    public class Font : Object
    {
        public Font(string name) { this.name = name; }

        public void RequestCharactersInTexture(string characters, int size = 0, FontStyle style = FontStyle.Normal)
        {
        }

        /// <summary>
        /// The method always returns true here, while Unity returns false for a character that has
        /// not been requested into the font texture.
        /// </summary>
        public bool GetCharacterInfo(char ch, out CharacterInfo info, int size = 0, FontStyle style = FontStyle.Normal)
        {
            info = new CharacterInfo { advance = ch < 128 ? (int)Math.Round(size / 2.0) : size };
            return true;
        }
    }

    public static class Resources
    {
        public static Object Load(string path)
        {
            return path != null && Engine.resources.TryGetValue(path, out var o) && o != null ? o : null;
        }

        // A sprite that is not registered is a blank placeholder named by its path.
        public static T Load<T>(string path) where T : Object
        {
            var o = Load(path);
            if (o is GameObject go && typeof(Component).IsAssignableFrom(typeof(T))) return go.GetComponent<T>();
            if (o == null && typeof(T) == typeof(Sprite) && path != null)
            {
                if (!Engine.placeholders.TryGetValue(path, out var s)) Engine.placeholders[path] = s = new Sprite { name = path };
                return s as T;
            }
            return o as T;
        }
    }

    public static class JsonUtility
    {
        public static T FromJson<T>(string json) { return JsonMapper.ToObject<T>(json); }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }

    // AddComponent adds the required components that are missing (abstract ones are skipped).
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type[] types;

        public RequireComponent(Type requiredComponent) { types = new[] { requiredComponent }; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DisallowMultipleComponent : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName, int order)
        {
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    // The host registers each scene's builder with Engine.RegisterScene.
    public static class SceneManager
    {
        public static void LoadScene(string sceneName) { Engine.RequestScene(sceneName, null); }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var op = new AsyncOperation();
            Engine.RequestScene(sceneName, op);
            return op;
        }

        public static Scene GetActiveScene() { return new Scene { name = Engine.ActiveScene }; }
    }
}
