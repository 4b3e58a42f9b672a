// Stand-in for UnityEngine's services: Debug (prints to standard output with the game time),
// Application, Screen, SleepTimeout and PlayerPrefs (kept in a text file under persistentDataPath).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace UnityEngine
{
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
        /// <summary>
        /// Fixed to true in this stub, while Unity gives true only in the editor and in development
        /// builds.
        /// </summary>
        public static bool isDebugBuild => true;
        public static void Log(object message) => Write(LogType.Log, Text(message), "");
        /// <summary>
        /// The context argument is dropped here and in every other overload that takes one, while
        /// Unity uses it to point the editor at that object.
        /// </summary>
        public static void Log(object message, Object context) => Log(message);
        public static void LogFormat(string format, params object[] args) => Log(Format(format, args));
        public static void LogFormat(Object context, string format, params object[] args) => Log(Format(format, args));
        public static void LogWarning(object message) => Write(LogType.Warning, Text(message), "");
        public static void LogWarning(object message, Object context) => LogWarning(message);
        public static void LogWarningFormat(string format, params object[] args) => LogWarning(Format(format, args));
        public static void LogWarningFormat(Object context, string format, params object[] args) => LogWarning(Format(format, args));
        public static void LogError(object message) => Write(LogType.Error, Text(message), "");
        public static void LogError(object message, Object context) => LogError(message);
        public static void LogErrorFormat(string format, params object[] args) => LogError(Format(format, args));
        public static void LogErrorFormat(Object context, string format, params object[] args) => LogError(Format(format, args));
        public static void LogException(Exception exception, Object context) => LogException(exception);

        public static void LogException(Exception exception)
        {
            if (exception == null)
                return;
            string condition = exception.GetType().Name + ": " + exception.Message;
            string stack = exception.StackTrace ?? "";
            string first = stack.Split('\n')[0].Trim();
            Write(LogType.Exception, first.Length > 0 ? condition + " (" + first + ")" : condition, stack, condition);
        }

        public static void Assert(bool condition)
        {
            if (!condition)
                Write(LogType.Assert, "Assertion failed", "");
        }

        public static void Assert(bool condition, object message)
        {
            if (!condition)
                Write(LogType.Assert, "Assertion failed: " + Text(message), "");
        }

        public static void Assert(bool condition, object message, Object context) => Assert(condition, message);

        /// <summary>
        /// Both draw calls have empty bodies in this stub, whereas Unity draws the line or ray in
        /// the Scene view for the given duration.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color = default(Color), float duration = 0f, bool depthTest = true) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color = default(Color), float duration = 0f, bool depthTest = true) { }

        private static string Text(object message) => message == null ? "Null" : message.ToString();
        private static string Format(string format, object[] args) => string.Format(CultureInfo.InvariantCulture, format, args);

        private static void Write(LogType type, string text, string stackTrace, string condition = null)
        {
            string prefix = type == LogType.Log ? "" : type == LogType.Warning ? "WARNING: " : "ERROR: ";
            string time = Time.time.ToString("F2", CultureInfo.InvariantCulture).PadLeft(8);
            Console.Out.WriteLine("[" + time + "] " + prefix + text);
            Application.RaiseLog(condition ?? text, stackTrace, type);
        }
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
        LinuxEditor = 16
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        private static RuntimePlatform currentPlatform = RuntimePlatform.LinuxPlayer;
        private static string persistentPath;
        private static bool inLogHandler;

        public static event LogCallback logMessageReceived;
        public static event Action quitting;
        public static RuntimePlatform platform => currentPlatform;
        public static bool isEditor => currentPlatform == RuntimePlatform.OSXEditor || currentPlatform == RuntimePlatform.WindowsEditor ||
            currentPlatform == RuntimePlatform.LinuxEditor;
        public static bool isMobilePlatform => currentPlatform == RuntimePlatform.Android || currentPlatform == RuntimePlatform.IPhonePlayer;
        public static string persistentDataPath => persistentPath ?? Path.Combine(Directory.GetCurrentDirectory(), "save");
        public static string dataPath => Directory.GetCurrentDirectory();
        public static string streamingAssetsPath => Path.Combine(dataPath, "StreamingAssets");
        /// <summary>
        /// The identifier and version are fixed values here rather than the ones from the player
        /// settings that Unity reports.
        /// </summary>
        public static string identifier => "com.example.game";
        public static string version => "1.0";
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }

        /// <summary>Stand-in only: the platform the game believes it runs on.</summary>
        public static void SetPlatform(RuntimePlatform value) => currentPlatform = value;

        /// <summary>Stand-in only: where PlayerPrefs and the game's saves go (null for the default "save" folder).</summary>
        public static void SetPersistentDataPath(string path) => persistentPath = path;
        /// <summary>
        /// Only logs the address, while Unity hands it to the system to open.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("OpenURL: " + url);
        public static void Quit() => Engine.QuitRequested = true;
        /// <summary>
        /// The exit code is ignored in this stub, while Unity passes it to the process on quitting
        /// where the platform supports that.
        /// </summary>
        public static void Quit(int exitCode) => Quit();
        internal static void RaiseQuitting() => quitting?.Invoke();

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            if (logMessageReceived == null || inLogHandler)
                return;
            inLogHandler = true;
            try
            {
                logMessageReceived(condition, stackTrace, type);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("logMessageReceived handler failed: " + e);
            }
            finally
            {
                inLogHandler = false;
            }
        }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        private static Rect? safe;

        /// <summary>
        /// The width and height start at a fixed size and change only through SetResolution or
        /// SetSize, while Unity reports the real window or display size.
        /// </summary>
        public static int width { get; private set; } = 1280;
        public static int height { get; private set; } = 720;
        public static float dpi { get; private set; }
        public static Rect safeArea => safe ?? new Rect(0f, 0f, width, height);
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;

        /// <summary>
        /// The fullscreen flag is ignored and the new size applies at once, while Unity applies the
        /// resolution with that fullscreen mode when the current frame finishes.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }

        /// <summary>Stand-in only: the screen size in pixels.</summary>
        public static void SetSize(int width, int height) => SetResolution(width, height, true);

        /// <summary>Stand-in only: the dots per inch (0 means unknown, as Unity reports it then).</summary>
        public static void SetDpi(float value) => dpi = value;

        /// <summary>Stand-in only: the safe area; null for the full screen.</summary>
        public static void SetSafeArea(Rect? area) => safe = area;
    }

    // Kept in memory and written on Save (and by Engine.Quit) to playerprefs.txt under
    // Application.persistentDataPath: one key a line, "type<TAB>key<TAB>value", with backslash, tab and line breaks escaped.
    public static class PlayerPrefs
    {
        private static Dictionary<string, object> values;
        private static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.txt");
        private static Dictionary<string, object> Values => values ?? (values = Load());
        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => Values.TryGetValue(key, out object v) && v is float f ? f : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        public static void SetInt(string key, int value) => Values[key] = value;
        public static void SetFloat(string key, float value) => Values[key] = value;
        public static void SetString(string key, string value) => Values[key] = value ?? "";
        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void DeleteKey(string key) => Values.Remove(key);
        public static void DeleteAll() => Values.Clear();
        internal static void Forget() => values = null;

        public static void Save()
        {
            if (values == null)
                return;
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllLines(FilePath, values.Select(kv => (kv.Value is int ? "i" : kv.Value is float ? "f" : "s") + "\t" + Escape(kv.Key) + "\t" +
                Escape(kv.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(kv.Value, CultureInfo.InvariantCulture))));
        }

        private static Dictionary<string, object> Load()
        {
            var result = new Dictionary<string, object>();
            foreach (string[] p in File.Exists(FilePath) ? File.ReadAllLines(FilePath).Select(l => l.Split('\t')).Where(p => p.Length == 3) : new string[0][])
            {
                string text = Unescape(p[2]);
                result[Unescape(p[1])] = p[0] == "i" ? int.Parse(text, CultureInfo.InvariantCulture) :
                    p[0] == "f" ? float.Parse(text, CultureInfo.InvariantCulture) : (object)text;
            }
            return result;
        }

        private static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");

        private static string Unescape(string s) =>
            Regex.Replace(s, @"\\([\\tnr])", m => m.Groups[1].Value == "t" ? "\t" : m.Groups[1].Value == "n" ? "\n" : m.Groups[1].Value == "r" ? "\r" : "\\");
    }
}
