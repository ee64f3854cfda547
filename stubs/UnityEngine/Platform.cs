// Stands in for Unity's Time, Application, Input, Debug, Screen and QualitySettings (simulated clock, keys set by the host).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        internal static double timeD, unscaledTimeD, fixedTimeD;
        internal static bool inFixedStep;
        static float scale = 1f;

        public static float time => (float)(inFixedStep ? fixedTimeD : timeD);
        static float frameDelta;
        /// <summary>The frame's scaled delta; fixedDeltaTime inside FixedUpdate.</summary>
        public static float deltaTime => inFixedStep ? fixedDeltaTime : frameDelta;
        public static float unscaledTime => (float)unscaledTimeD;
        public static float unscaledDeltaTime { get; private set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; private set; }
        public static float timeScale
        {
            get => scale;
            set
            {
                // Only negative values are rejected here, so values above 100 are stored, whereas
                // Unity rejects those too with this same message.
                if (value < 0f) { Debug.LogError("Time.timeScale is out of range. Needs to be between 0 and 100."); return; }
                scale = value;
            }
        }

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            unscaledTimeD += dt;
            frameDelta = dt * scale;
            timeD += frameDelta;
        }

        internal static void Reset()
        {
            timeD = unscaledTimeD = fixedTimeD = 0;
            frameDelta = unscaledDeltaTime = 0;
            frameCount = 0;
            scale = 1f;
            fixedDeltaTime = 0.02f;
        }
    }

    public static class Application
    {
        static string dataPath;
        public static string persistentDataPath
        {
            // Settable here and defaults to a folder under the system temp path, whereas Unity's
            // is read-only and fixed per application and platform.
            get => dataPath ??= Path.Combine(Path.GetTempPath(), "UnityEngineStandIn");
            set => dataPath = value;
        }
        /// <summary>
        /// Set by the host and OSXPlayer by default, whereas Unity's is read-only and reports the
        /// platform actually running.
        /// </summary>
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.OSXPlayer;
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        public static bool isEditor => platform == RuntimePlatform.OSXEditor || platform == RuntimePlatform.WindowsEditor || platform == RuntimePlatform.LinuxEditor;
        public static bool isMobilePlatform => platform == RuntimePlatform.IPhonePlayer || platform == RuntimePlatform.Android;
        public static int targetFrameRate { get; set; } = -1;

        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        /// <summary>Every message Debug writes, as in Unity; hosts and tests see logged exceptions here.</summary>
        public static event LogCallback logMessageReceived;
        internal static void RaiseLog(string condition, string stackTrace, LogType type) => logMessageReceived?.Invoke(condition, stackTrace, type);

        /// <summary>
        /// Only prints the URL to the console, whereas Unity opens it with the system's handler,
        /// such as a browser.
        /// </summary>
        public static void OpenURL(string url) => Console.WriteLine("OpenURL " + url);

        /// <summary>Sends OnApplicationQuit to every live behaviour and sets Engine.QuitRequested.</summary>
        public static void Quit()
        {
            if (Engine.QuitRequested) return;
            Engine.SendQuit();
            Engine.QuitRequested = true;
        }
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), lastFrame = new HashSet<KeyCode>(),
            down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();

        public static void SetKey(KeyCode key, bool isDown)
        {
            if (isDown) held.Add(key); else held.Remove(key);
        }
        public static void SetKey(string name, bool isDown) => SetKey(KeyFromName(name), isDown);

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => up.Contains(key);
        public static bool GetKey(string name) => GetKey(KeyFromName(name));
        public static bool GetKeyDown(string name) => GetKeyDown(KeyFromName(name));
        public static bool GetKeyUp(string name) => GetKeyUp(KeyFromName(name));

        internal static void BeginFrame()
        {
            down.Clear(); up.Clear();
            foreach (KeyCode k in held) if (!lastFrame.Contains(k)) down.Add(k);
            foreach (KeyCode k in lastFrame) if (!held.Contains(k)) up.Add(k);
            lastFrame.Clear();
            lastFrame.UnionWith(held);
        }

        internal static void Reset() { held.Clear(); lastFrame.Clear(); down.Clear(); up.Clear(); }

        static readonly Dictionary<string, KeyCode> names = new Dictionary<string, KeyCode>
        {
            ["up"] = KeyCode.UpArrow, ["down"] = KeyCode.DownArrow, ["left"] = KeyCode.LeftArrow, ["right"] = KeyCode.RightArrow,
            ["space"] = KeyCode.Space, ["return"] = KeyCode.Return, ["enter"] = KeyCode.KeypadEnter, ["escape"] = KeyCode.Escape,
            ["backspace"] = KeyCode.Backspace, ["tab"] = KeyCode.Tab, ["delete"] = KeyCode.Delete, ["insert"] = KeyCode.Insert,
            ["home"] = KeyCode.Home, ["end"] = KeyCode.End, ["page up"] = KeyCode.PageUp, ["page down"] = KeyCode.PageDown,
            ["left shift"] = KeyCode.LeftShift, ["right shift"] = KeyCode.RightShift, ["left ctrl"] = KeyCode.LeftControl,
            ["right ctrl"] = KeyCode.RightControl, ["left alt"] = KeyCode.LeftAlt, ["right alt"] = KeyCode.RightAlt,
            ["left cmd"] = KeyCode.LeftCommand, ["right cmd"] = KeyCode.RightCommand,
            ["[+]"] = KeyCode.KeypadPlus, ["[-]"] = KeyCode.KeypadMinus, ["[*]"] = KeyCode.KeypadMultiply,
            ["[/]"] = KeyCode.KeypadDivide, ["[.]"] = KeyCode.KeypadPeriod, ["equals"] = KeyCode.KeypadEquals,
        };

        /// <summary>Unity's key names: "a", "1", "up", "space", "return", "escape", "left shift", "[1]", "f1", "=", ...</summary>
        static KeyCode KeyFromName(string name)
        {
            string n = name?.ToLowerInvariant() ?? "";
            if (names.TryGetValue(n, out KeyCode k)) return k;
            if (n.Length == 1 && n[0] > ' ' && n[0] < 127 && Enum.IsDefined(typeof(KeyCode), (int)n[0])) return (KeyCode)n[0];
            if (n.Length == 3 && n[0] == '[' && n[2] == ']' && char.IsDigit(n[1])) return KeyCode.Keypad0 + (n[1] - '0');
            if (n.Length >= 2 && n[0] == 'f' && int.TryParse(n.Substring(1), out int f) && f >= 1 && f <= 15) return KeyCode.F1 + (f - 1);
            throw new ArgumentException("Input Key named: " + name + " is unknown");
        }
    }

    public interface ILogger
    {
        bool logEnabled { get; set; }
    }

    public class Logger : ILogger
    {
        public bool logEnabled { get; set; } = true;
    }

    public static class Debug
    {
        public static ILogger unityLogger { get; } = new Logger();

        public static void Log(object message) => Write(LogType.Log, message, null);
        public static void LogWarning(object message) => Write(LogType.Warning, message, null);
        public static void LogError(object message) => Write(LogType.Error, message, null);
        public static void LogException(Exception exception) => LogException(exception, null);
        public static void LogException(Exception exception, Object context)
            => Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace);

        static void Write(LogType type, object message, string stackTrace)
        {
            if (!unityLogger.logEnabled) return;
            string text = message?.ToString() ?? "Null";
            if (type == LogType.Log) Console.WriteLine(text);
            else Console.Error.WriteLine(type + ": " + text + (stackTrace != null ? Environment.NewLine + stackTrace : ""));
            Application.RaiseLog(text, stackTrace ?? "", type);
        }
    }

    public static class Screen
    {
        static Resolution current = new Resolution { width = 1920, height = 1080, refreshRate = 60 };
        public static int width => current.width;
        public static int height => current.height;
        /// <summary>
        /// A fixed list of four modes here, whereas Unity reports the modes the monitor supports.
        /// </summary>
        public static Resolution[] resolutions { get; } =
        {
            new Resolution { width = 1280, height = 720, refreshRate = 60 },
            new Resolution { width = 1600, height = 900, refreshRate = 60 },
            new Resolution { width = 1920, height = 1080, refreshRate = 60 },
            new Resolution { width = 2560, height = 1440, refreshRate = 60 },
        };
        public static bool fullScreen { get; set; } = true;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
        /// <summary>
        /// Always the whole screen here, whereas Unity excludes areas such as a device's notch.
        /// </summary>
        public static Rect safeArea => new Rect(0, 0, width, height);

        public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate = 0)
        {
            current = new Resolution { width = width, height = height, refreshRate = preferredRefreshRate > 0 ? preferredRefreshRate : 60 };
            fullScreen = fullscreen;
        }
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
    }
}
