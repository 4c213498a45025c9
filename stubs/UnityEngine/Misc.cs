// Stand-in for the Unity engine (UnityEngine, UnityEngine.SceneManagement): Time, Debug, Application, Screen, Input, Camera, assets, Resources, JsonUtility, attributes, scenes.
using System;
using System.IO;
using System.Text;
using LitJson;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get { return (float)Engine.time; } }
        public static float deltaTime { get { return (float)Engine.deltaTime; } }
        public static float unscaledTime { get { return (float)Engine.unscaledTime; } }
        public static float unscaledDeltaTime { get { return (float)Engine.unscaledDeltaTime; } }
        public static float timeScale { get { return Engine.timeScale; } set { Engine.timeScale = value; } }
        public static float realtimeSinceStartup { get { return (float)Engine.unscaledTime; } }
        public static int frameCount { get { return Engine.frameCount; } }
    }

    public enum LogType
    {
        Error,
        Assert,
        Warning,
        Log,
        Exception
    }

    public static class Debug
    {
        public static void Log(object message) { Write(LogType.Log, message, ""); }

        public static void LogWarning(object message) { Write(LogType.Warning, message, ""); }

        public static void LogError(object message) { Write(LogType.Error, message, Environment.StackTrace); }

        public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }

        public static void LogWarningFormat(string format, params object[] args) { LogWarning(string.Format(format, args)); }

        public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }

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
        OSXEditor = 0,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;
        public static event LogCallback logMessageReceivedThreaded;

        static string persistent, cache;

        public static RuntimePlatform platform = RuntimePlatform.Android;
        public static string version = "1.0.0";
        public static bool runInBackground;
        public static bool isEditor { get { return false; } }

        public static string persistentDataPath
        {
            get { return persistent ?? (persistent = Folder("persistent")); }
            set { persistent = value; }
        }

        public static string temporaryCachePath
        {
            get { return cache ?? (cache = Folder("cache")); }
            set { cache = value; }
        }

        static string Folder(string name)
        {
            string path = Path.Combine(Path.GetTempPath(), "unity-standin", name);
            Directory.CreateDirectory(path);
            return path;
        }

        public static void Quit() { Engine.QuitRequested = true; }

        public static void OpenURL(string url) { Engine.LastOpenedUrl = url; }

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
        PortraitUpsideDown = 2,
        LandscapeLeft = 3,
        Landscape = 3,
        LandscapeRight = 4,
        AutoRotation = 5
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
        None = 0,
        Backspace = 8,
        Tab = 9,
        Return = 13,
        Escape = 27,
        Space = 32,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
        Home = 278,
        Menu = 319
    }

    public static class Input
    {
        public static LocationService location { get; internal set; } = new LocationService();

        public static bool GetKey(KeyCode key) { return Engine.IsKey(key); }

        public static bool GetKeyDown(KeyCode key) { return Engine.IsKey(key); }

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
        public float latitude, longitude, altitude, horizontalAccuracy, verticalAccuracy;
        public double timestamp;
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
            data = new LocationInfo { latitude = latitude, longitude = longitude, altitude = altitude, timestamp = Engine.unscaledTime };
        }

        public void Start() { status = isEnabledByUser ? LocationServiceStatus.Running : LocationServiceStatus.Failed; }

        public void Start(float desiredAccuracyInMeters, float updateDistanceInMeters) { Start(); }

        public void Stop() { status = LocationServiceStatus.Stopped; }
    }

    // A plain linear mapping: 100 screen pixels per world unit, world origin at the screen's centre.
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f, fieldOfView = 60f;
        public bool orthographic = true;

        public static Camera main { get { return Engine.MainCamera(); } }

        public Vector3 WorldToScreenPoint(Vector3 p) { return new Vector3(p.x * 100f + Screen.width / 2f, p.y * 100f + Screen.height / 2f, p.z); }

        public Vector3 ScreenToWorldPoint(Vector3 p) { return new Vector3((p.x - Screen.width / 2f) / 100f, (p.y - Screen.height / 2f) / 100f, p.z); }
    }

    [RequireComponent(typeof(RectTransform))]
    public class Canvas : Behaviour
    {
        public int sortingOrder;

        public static void ForceUpdateCanvases()
        {
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class AudioClip : Object
    {
        public float length { get; set; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool mute, loop;
        public float volume = 1f;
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

        public void Pause() { playing = false; }

        public void PlayOneShot(AudioClip clip)
        {
        }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
        }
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

        public bool LoadImage(byte[] data) { return data != null && data.Length > 0; }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, rect = rect, name = texture != null ? texture.name : "" };
        }
    }

    public enum FontStyle
    {
        Normal,
        Bold,
        Italic,
        BoldAndItalic
    }

    public struct CharacterInfo
    {
        public int index, size, advance;
        public FontStyle style;
    }

    // Every character is half the size wide below 128 and the full size wide from 128 on.
    public class Font : Object
    {
        public Font()
        {
        }

        public Font(string name) { this.name = name; }

        public void RequestCharactersInTexture(string characters, int size = 0, FontStyle style = FontStyle.Normal)
        {
        }

        public bool GetCharacterInfo(char ch, out CharacterInfo info, int size = 0, FontStyle style = FontStyle.Normal)
        {
            info = new CharacterInfo { index = ch, size = size, style = style, advance = ch < 128 ? (int)Math.Round(size / 2.0) : size };
            return true;
        }
    }

    public class TextAsset : Object
    {
        public TextAsset() : this("")
        {
        }

        public TextAsset(string text) { this.text = text ?? ""; }

        public string text { get; private set; }
        public byte[] bytes { get { return Encoding.UTF8.GetBytes(text); } }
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

        public static string ToJson(object obj) { return JsonMapper.ToJson(obj); }

        public static string ToJson(object obj, bool prettyPrint) { return JsonMapper.ToJson(obj); }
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

        public RequireComponent(Type requiredComponent, Type requiredComponent2) { types = new[] { requiredComponent, requiredComponent2 }; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DisallowMultipleComponent : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName)
        {
        }

        public AddComponentMenu(string menuName, int order)
        {
        }
    }

    public class PropertyAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class HeaderAttribute : PropertyAttribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : PropertyAttribute
    {
        public RangeAttribute(float min, float max)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TooltipAttribute : PropertyAttribute
    {
        public TooltipAttribute(string tooltip)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class SpaceAttribute : PropertyAttribute
    {
        public SpaceAttribute()
        {
        }

        public SpaceAttribute(float height)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TextAreaAttribute : PropertyAttribute
    {
        public TextAreaAttribute()
        {
        }

        public TextAreaAttribute(int minLines, int maxLines)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class MultilineAttribute : PropertyAttribute
    {
        public MultilineAttribute()
        {
        }

        public MultilineAttribute(int lines)
        {
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }

        public bool IsValid() { return !string.IsNullOrEmpty(name); }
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
