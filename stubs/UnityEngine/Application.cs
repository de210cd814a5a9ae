// Stand-in for the Unity engine (UnityEngine): Application, PlayerPrefs, Resources, TextAsset, Debug, the inspector attributes,
// SceneManager (scenes are not in the repo: a scene loads with no content of its own).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public static class Application
    {
        static string Env(string name) { var v = Environment.GetEnvironmentVariable(name); return string.IsNullOrEmpty(v) ? null : v; }

        // the folder holding Resources/: env UNITY_DATA_PATH, else the first such folder up from the current directory, the
        // program, or (for builds kept outside the checkout) this source file
        public static string dataPath => Env("UNITY_DATA_PATH") ?? FindDataPath();
        static string found;
        static string SourceFolder([System.Runtime.CompilerServices.CallerFilePath] string file = "") => Path.GetDirectoryName(file);
        static string FindDataPath()
        {
            if (found != null) return found;
            foreach (var start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory, SourceFolder() })
                for (var d = new DirectoryInfo(start); d != null; d = d.Parent)
                    if (Directory.Exists(Path.Combine(d.FullName, "Resources"))) return found = d.FullName;
            return found = Directory.GetCurrentDirectory();
        }
        public static string streamingAssetsPath => Path.Combine(dataPath, "StreamingAssets");
        /// <summary>
        /// Unity builds this path from the company and product names in the player settings. Here
        /// it is a fixed voxeldungeon folder under the user's home, unless
        /// UNITY_PERSISTENT_DATA_PATH is set.
        /// </summary>
        public static string persistentDataPath => Env("UNITY_PERSISTENT_DATA_PATH") ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "voxeldungeon");
        public static string temporaryCachePath => Env("UNITY_TEMPORARY_CACHE_PATH") ?? Path.Combine(Path.GetTempPath(), "voxeldungeon");
        /// <summary>
        /// Unity returns the version set in the player settings. Here it is 1.0 unless
        /// UNITY_APP_VERSION is set.
        /// </summary>
        public static string version => Env("UNITY_APP_VERSION") ?? "1.0";
        public static string productName => "voxeldungeon";
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>
        /// Never reports Android or an editor platform, unlike Unity on those targets; any system
        /// that is neither Windows nor macOS counts as Linux.
        /// </summary>
        public static RuntimePlatform platform => OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer : OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;

        // the user's culture
        public static SystemLanguage systemLanguage
        {
            get
            {
                var c = CultureInfo.CurrentUICulture;
                switch (c.TwoLetterISOLanguageName)
                {
                    case "ja": return SystemLanguage.Japanese;
                    case "ko": return SystemLanguage.Korean;
                    case "ru": return SystemLanguage.Russian;
                    case "fr": return SystemLanguage.French;
                    case "de": return SystemLanguage.German;
                    case "es": return SystemLanguage.Spanish;
                    case "it": return SystemLanguage.Italian;
                    case "pt": return SystemLanguage.Portuguese;
                    case "zh": return c.Name.Contains("Hant") || c.Name.EndsWith("TW") || c.Name.EndsWith("HK") ? SystemLanguage.ChineseTraditional : SystemLanguage.ChineseSimplified;
                    default: return SystemLanguage.English;
                }
            }
        }

        // no browser: the URL is logged
        public static void OpenURL(string url) => Debug.Log("Application.OpenURL: " + url);

        // ends the frame loop; PlayerPrefs are written
        public static void Quit()
        {
            FrameLoop.Quit();
            PlayerPrefs.Save();
        }
    }

    public enum RuntimePlatform { OSXPlayer = 1, WindowsPlayer = 2, Android = 11, LinuxPlayer = 13 }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish,
        French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish,
        Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese,
        ChineseSimplified, ChineseTraditional, Unknown
    }

    // kept in persistentDataPath/PlayerPrefs.json as key: [kind, value], read when first used (again when persistentDataPath
    // moves), written by Save; a key holds one kind (int, float or string), asking for another kind gives the default
    public static class PlayerPrefs
    {
        static Dictionary<string, string[]> prefs;
        static string loadedFrom;
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        static Dictionary<string, string[]> Prefs
        {
            get
            {
                string p = FilePath;
                if (prefs == null || loadedFrom != p)
                {
                    loadedFrom = p;
                    prefs = File.Exists(p) ? JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(p)) : new Dictionary<string, string[]>();
                }
                return prefs;
            }
        }
        static string Get(string key, string kind) => Prefs.TryGetValue(key, out var e) && e[0] == kind ? e[1] : null;

        public static void SetInt(string key, int value) => Prefs[key] = new[] { "int", value.ToString(CultureInfo.InvariantCulture) };
        public static void SetFloat(string key, float value) => Prefs[key] = new[] { "float", value.ToString("R", CultureInfo.InvariantCulture) };
        public static void SetString(string key, string value) => Prefs[key] = new[] { "string", value ?? "" };
        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) { var v = Get(key, "int"); return v == null ? defaultValue : int.Parse(v, CultureInfo.InvariantCulture); }
        public static float GetFloat(string key) => GetFloat(key, 0f);
        public static float GetFloat(string key, float defaultValue) { var v = Get(key, "float"); return v == null ? defaultValue : float.Parse(v, CultureInfo.InvariantCulture); }
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) => Get(key, "string") ?? defaultValue;
        public static bool HasKey(string key) => Prefs.ContainsKey(key);
        public static void DeleteKey(string key) => Prefs.Remove(key);
        public static void DeleteAll() => Prefs.Clear();
        public static void Save()
        {
            var p = Prefs;
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllText(FilePath, JsonSerializer.Serialize(p));
        }
    }

    public static class Resources
    {
        static readonly Dictionary<(string, Type), Object> cache = new Dictionary<(string, Type), Object>();
        internal static void ClearCache() => cache.Clear();

        // the file Resources/<path>.<any extension>, or null
        static string FindFile(string path)
        {
            string full = Path.Combine(Application.dataPath, "Resources", path.Replace('\\', '/'));
            string dir = Path.GetDirectoryName(full), file = Path.GetFileName(full);
            if (!Directory.Exists(dir)) return null;
            return Directory.GetFiles(dir, file + ".*").Where(f => !f.EndsWith(".meta")).OrderBy(f => f, StringComparer.Ordinal).FirstOrDefault();
        }

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path, Type systemTypeInstance)
        {
            var key = (path, systemTypeInstance);
            if (cache.TryGetValue(key, out var o) && o) return o;
            string file = FindFile(path);
            // Any file found comes back as a TextAsset of its raw bytes whenever Object or
            // TextAsset is asked for, even an image, where Unity returns the imported asset.
            // Except for TextAsset, a missing file still yields a placeholder, where Unity returns
            // null.
            if (file != null && systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
                o = new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileNameWithoutExtension(file) };
            else if (systemTypeInstance == typeof(TextAsset))
                return null;
            else
                o = Placeholder(path, systemTypeInstance);
            if (o != null) cache[key] = o;
            return o;
        }

        // the art is not in the repo: a blank object of the asked type (a GameObject when no type is asked)
        static Object Placeholder(string path, Type type)
        {
            string n = path.Substring(path.LastIndexOf('/') + 1);
            if (type == typeof(Object) || type == typeof(GameObject)) return GameObject.CreateAsset(n);
            if (type == typeof(Texture2D)) return new Texture2D(2, 2) { name = n };
            if (type.IsAbstract || type.GetConstructor(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null) return null;
            var o = (Object)Activator.CreateInstance(type, true);
            o.name = n;
            return o;
        }


        /// <summary>
        /// Only game objects and their live components are scanned, so the TextAssets and textures
        /// handed out by Load are left out, unlike Unity, which also returns loaded assets.
        /// </summary>
        public static T[] FindObjectsOfTypeAll<T>() where T : Object
        {
            var list = new List<T>();
            foreach (var go in GameObject.all.ToArray())
            {
                if (go is T g) list.Add(g);
                list.AddRange(go.components.OfType<T>().Where(c => !c.destroyed));
            }
            return list.ToArray();
        }

        /// <summary>
        /// Completes at once and frees nothing, since the Load cache keeps every object; Unity
        /// unloads assets that nothing references.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { var op = new AsyncOperation(); op.Complete(); return op; }
    }

    public class TextAsset : Object
    {
        readonly byte[] data;
        public TextAsset() : this("") { }
        public TextAsset(string text) { data = Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(byte[] bytes) { data = bytes; }
        public byte[] bytes => data;
        public string text
        {
            get
            {
                // like the engine: a UTF-8 byte order mark is not part of the text
                int skip = data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(data, skip, data.Length - skip);
            }
        }
        public override string ToString() => text;
    }

    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public interface ILogger
    {
        bool logEnabled { get; set; }
    }

    public class Logger : ILogger
    {
        public bool logEnabled { get; set; } = true;
    }

    // to the console (errors and warnings to the error stream)
    public static class Debug
    {
        public static ILogger unityLogger { get; } = new Logger();
        static void Write(LogType type, object message)
        {
            if (!unityLogger.logEnabled) return;
            string s = message == null ? "Null" : message.ToString();
            if (type == LogType.Log) Console.Out.WriteLine(s);
            else Console.Error.WriteLine((type == LogType.Warning ? "Warning: " : type == LogType.Exception ? "Exception: " : "Error: ") + s);
        }
        public static void Log(object message) => Write(LogType.Log, message);
        /// <summary>
        /// The context object is dropped; in Unity it only lets the editor's console highlight that
        /// object.
        /// </summary>
        public static void Log(object message, Object context) => Write(LogType.Log, message);
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogWarning(object message, Object context) => Write(LogType.Warning, message);
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogError(object message, Object context) => Write(LogType.Error, message);
        public static void LogException(Exception exception) => Write(LogType.Exception, exception);
        public static void LogException(Exception exception, Object context) => Write(LogType.Exception, exception);
        /// <summary>
        /// Break and the DrawLine and DrawRay overloads below do nothing, where Unity pauses the
        /// editor or draws in its Scene view.
        /// </summary>
        public static void Break() { }
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration, bool depthTest) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration, bool depthTest) { }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class HeaderAttribute : Attribute { public readonly string header; public HeaderAttribute(string header) { this.header = header; } }
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)] public sealed class ContextMenu : Attribute { public readonly string menuItem; public ContextMenu(string itemName) { menuItem = itemName; } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type[] types;
        public RequireComponent(Type requiredComponent) { types = new[] { requiredComponent }; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2) { types = new[] { requiredComponent, requiredComponent2 }; }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal string m_name;
        public string name => m_name;
    }

    // Scenes are not in the repo: loading one destroys every root object that DontDestroyOnLoad did not keep
    // (at the end of the frame, as the engine does) and adds nothing.
    public static class SceneManager
    {
        static Scene active = new Scene { m_name = "start" };
        static readonly List<(Scene scene, AsyncOperation op)> pending = new List<(Scene, AsyncOperation)>();

        public static Scene GetActiveScene() => active;
        public static void LoadScene(string sceneName) => Queue(new Scene { m_name = sceneName });
        /// <summary>
        /// Unity takes the scene's name from the build settings' list; here the name is "scene"
        /// followed by the index.
        /// </summary>
        public static void LoadScene(int sceneBuildIndex) => Queue(new Scene { m_name = "scene" + sceneBuildIndex });
        public static AsyncOperation LoadSceneAsync(string sceneName) => Queue(new Scene { m_name = sceneName });
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) => Queue(new Scene { m_name = "scene" + sceneBuildIndex });

        static AsyncOperation Queue(Scene s)
        {
            var op = new AsyncOperation();
            pending.Add((s, op));
            return op;
        }

        internal static void ProcessPending()
        {
            while (pending.Count > 0)
            {
                var (scene, op) = pending[0];
                pending.RemoveAt(0);
                foreach (var go in GameObject.all.ToArray())
                    if (go.transform.parent == null && !go.dontDestroyOnLoad) Object.DestroyNow(go);
                active = scene;
                op.Complete();
            }
        }

        internal static void Reset()
        {
            pending.Clear();
            active = new Scene { m_name = "start" };
        }
    }
}
