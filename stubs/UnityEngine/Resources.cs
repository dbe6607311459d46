// Stand-in for Unity (Resources, JsonUtility, PlayerPrefs, Application, Debug): assets are JSON files in
// Resources/ beside the program; PlayerPrefs live in a file under SURVIVAL_DATA.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace UnityEngine
{
    /// <summary>
    /// Loaded assets are cached by path and type until Forget, which PlayerPrefs.Reload calls. A
    /// destroyed cached asset is loaded again. While a prefab's components are filled from JSON,
    /// _populating holds the object being built, so "." and nested-object references resolve
    /// against it and nesting restores the outer object. PlayerPrefs reads its file on the first
    /// access and writes it only on Flush, and only when something changed.
    /// </summary>
    public static class Resources
    {
        private static readonly Dictionary<(string, Type), Object> Loaded = new Dictionary<(string, Type), Object>();

        public static string Folder => Path.Combine(AppContext.BaseDirectory, "Resources");

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

        /// <summary>An asset by name: a ScriptableObject read from its JSON, a blank prefab holding the
        /// component, a blank sprite, clip or material. Null when a ScriptableObject has no file.</summary>
        public static Object Load(string path, Type type)
        {
            if (string.IsNullOrEmpty(path)) return null;
            if (Loaded.TryGetValue((path, type), out var cached) && cached) return cached;
            Object asset;
            var file = Path.Combine(Folder, path + ".json");
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                if (!File.Exists(file)) return null;
                var so = (ScriptableObject)Activator.CreateInstance(type, true);
                so.name = Path.GetFileName(path);
                Loaded[(path, type)] = so;
                JsonConvert.PopulateObject(File.ReadAllText(file), so, Serialized.Json);
                Serialized.FillDefaults(so, 1);
                (so as ISerializationCallbackReceiver)?.OnAfterDeserialize();
                EngineLoop.CallMessage(so, "Awake");
                EngineLoop.CallMessage(so, "OnEnable");
                return so;
            }
            // Unity gives null for any missing resource. Here a missing prefab or component gives
            // a placeholder, and any other non-abstract type gives a blank object. Only a missing
            // ScriptableObject or TextAsset, or an abstract type, gives null. A TextAsset is also
            // named by its whole path, where Unity uses the file name alone.
            if (type == typeof(TextAsset))
                asset = File.Exists(file) ? new TextAsset(File.ReadAllText(file)) { name = path } : null;
            else if ((type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type)) && File.Exists(file))
                asset = Prefab(Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(file)), Path.GetFileName(path), null, type);
            else if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
                asset = Serialized.Placeholder(type, Path.GetFileName(path), null, true, 1);
            else if (type.IsAbstract) return null;
            else asset = Serialized.Blank(type, Path.GetFileName(path), 1);
            if (asset != null) Loaded[(path, type)] = asset;
            return asset;
        }

        // The object whose component a prefab's data is being read into.
        private static GameObject _populating;

        /// <summary>A reference "." in a prefab's data: the object's own component of that type.</summary>
        internal static Object Own(Type type) => _populating?.GetComponent(type);

        /// <summary>A reference written as an object in a prefab's data: a child of the object, described as a prefab is,
        /// holding a component of the field's type.</summary>
        internal static Object Child(Newtonsoft.Json.Linq.JObject json, string name, Type type)
        {
            var go = (GameObject)Prefab(json, name, _populating?.transform, typeof(GameObject));
            if (type == typeof(GameObject)) return go;
            return go.GetComponent(type) ?? go.AddComponent(type, 0);
        }

        /// <summary>A prefab described by its JSON: {"Layer": n, "Tag": "…", "Active": true, "Components": [{"Type":
        /// "Namespace.Type", serialized fields…}], "Children": [{"Name": "…", …}]}; the components are added in order. A field
        /// that is itself named Type goes in the component's "Fields": {…}. A field referring to the object's own
        /// component is ".", and one referring to a child may hold the child's JSON (named after the field).</summary>
        private static Object Prefab(Newtonsoft.Json.Linq.JObject json, string name, Transform parent, Type type)
        {
            var go = new GameObject((string)json["Name"] ?? name, true);
            if (parent != null) go.transform.SetParent(parent, false);
            go.layer = (int?)json["Layer"] ?? 0;
            go.tag = (string)json["Tag"] ?? "Untagged";
            if (json["Position"] != null) go.transform.localPosition = json["Position"].ToObject<Vector3>(JsonSerializer.Create(Serialized.Json));
            foreach (var c in json["Components"] ?? new Newtonsoft.Json.Linq.JArray())
            {
                var componentType = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType((string)c["Type"])).FirstOrDefault(t => t != null)
                    ?? throw new InvalidOperationException($"Prefab '{name}': no component type '{c["Type"]}'");
                var fields = (Newtonsoft.Json.Linq.JObject)c.DeepClone();
                fields.Remove("Type");
                if (fields["Fields"] is Newtonsoft.Json.Linq.JObject own)
                {
                    fields.Remove("Fields");
                    fields.Merge(own);
                }
                go.AddComponent(componentType, 0, component =>
                {
                    var outer = _populating;
                    _populating = go;
                    try { JsonConvert.PopulateObject(fields.ToString(), component, Serialized.Json); }
                    finally { _populating = outer; }
                });
            }
            foreach (var child in json["Children"] ?? new Newtonsoft.Json.Linq.JArray())
                Prefab((Newtonsoft.Json.Linq.JObject)child, "Child", go.transform, typeof(GameObject));
            if ((bool?)json["Active"] == false) go.SetActive(false);
            return type == typeof(GameObject) ? go : type == typeof(Transform) ? go.transform : (Object)go.GetComponent(type);
        }

        internal static void Forget() => Loaded.Clear();
    }

    public class TextAsset : Object
    {
        public TextAsset() { }
        public TextAsset(string text) { this.text = text; }
        public string text { get; } = string.Empty;
    }

    public static class JsonUtility
    {
        public static string ToJson(object obj) => ToJson(obj, false);

        public static string ToJson(object obj, bool prettyPrint)
        {
            (obj as ISerializationCallbackReceiver)?.OnBeforeSerialize();
            return JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, Serialized.Json);
        }

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

        public static object FromJson(string json, Type type)
        {
            // As Unity: a class without a parameterless constructor is made without running one.
            var obj = type.IsValueType || type.GetConstructor(EngineLoop.AnyInstance, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true)
                : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
            FromJsonOverwrite(json, obj);
            return obj;
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrEmpty(json)) return;
            JsonConvert.PopulateObject(json, objectToOverwrite, Serialized.Json);
            (objectToOverwrite as ISerializationCallbackReceiver)?.OnAfterDeserialize();
        }
    }

    public static class PlayerPrefs
    {
        private static Dictionary<string, object> _values;
        private static bool _dirty;

        private static string File => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        private static Dictionary<string, object> Values
        {
            get
            {
                if (_values != null) return _values;
                _values = System.IO.File.Exists(File)
                    ? JsonConvert.DeserializeObject<Dictionary<string, object>>(System.IO.File.ReadAllText(File))
                    : new Dictionary<string, object>();
                return _values;
            }
        }

        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value ?? string.Empty);

        public static int GetInt(string key, int defaultValue = 0) =>
            Values.TryGetValue(key, out var v) && (v is long || v is int || v is double) ? Convert.ToInt32(v) : defaultValue;

        public static float GetFloat(string key, float defaultValue = 0f) =>
            Values.TryGetValue(key, out var v) && (v is long || v is int || v is double) ? Convert.ToSingle(v) : defaultValue;

        public static string GetString(string key, string defaultValue = "") =>
            Values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;

        public static void DeleteAll()
        {
            Values.Clear();
            _dirty = true;
        }

        public static void Save()
        {
            _dirty = true;
            Flush();
        }

        private static void Set(string key, object value)
        {
            Values[key] = value;
            _dirty = true;
        }

        internal static void Flush()
        {
            if (!_dirty || _values == null) return;
            Directory.CreateDirectory(Application.persistentDataPath);
            System.IO.File.WriteAllText(File, JsonConvert.SerializeObject(_values, Formatting.Indented));
            _dirty = false;
        }

        /// <summary>Drops what is in memory, so the next read comes from the (new) data folder.</summary>
        internal static void Reload()
        {
            _values = null;
            _dirty = false;
            Resources.Forget();
        }
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16 }
    public enum SystemLanguage { English = 10, French = 14, German = 15, Italian = 21, Japanese = 22, Korean = 23, Portuguese = 28, Russian = 30, Spanish = 34, Turkish = 37, Chinese = 6, Unknown = 42 }

    public static class Application
    {
        public static string persistentDataPath =>
            Environment.GetEnvironmentVariable("SURVIVAL_DATA") ?? Path.Combine(Path.GetTempPath(), "survival-data");

        /// <summary>
        /// Unity's version is read-only and comes from the player settings; here it can be set and
        /// starts at 1.0.0.
        /// </summary>
        public static string version { get; set; } = "1.0.0";
        public static bool isPlaying => true;
        /// <summary>
        /// A fixed value: Unity reports the platform it is actually running on.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.Android;
        /// <summary>
        /// Unity reads the language from the device and does not allow it to be set; here it starts
        /// as English and can be set.
        /// </summary>
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        /// <summary>No device: the host and tests set whether the network is reachable.</summary>
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        /// <summary>The addresses OpenURL was asked for (no browser here).</summary>
        public static readonly List<string> OpenedUrls = new List<string>();
        public static bool HasQuit { get; private set; }
        public static event Action quitting;

        public static void OpenURL(string url) => OpenedUrls.Add(url);

        public static void Quit()
        {
            HasQuit = true;
            quitting?.Invoke();
            EngineLoop.Quit();
        }

        internal static void Reset()
        {
            HasQuit = false;
            quitting = null;
            OpenedUrls.Clear();
            internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        /// <summary>Where the log goes; the host prints it, tests may silence it.</summary>
        public static Action<LogType, string> Sink = (type, message) => Console.WriteLine(type == LogType.Log ? message : $"[{type}] {message}");

        public static void Log(object message) => Sink(LogType.Log, message?.ToString() ?? "Null");
        public static void Log(object message, Object context) => Log(message);
        public static void LogWarning(object message) => Sink(LogType.Warning, message?.ToString() ?? "Null");
        public static void LogWarning(object message, Object context) => LogWarning(message);
        public static void LogError(object message) => Sink(LogType.Error, message?.ToString() ?? "Null");
        public static void LogError(object message, Object context) => LogError(message);
        public static void LogException(Exception exception) => Sink(LogType.Exception, exception.ToString());
        public static void LogException(Exception exception, Object context) => LogException(exception);
        /// <summary>
        /// Unity logs a failed assertion with LogType.Assert; here it goes to the sink as an Error.
        /// </summary>
        public static void Assert(bool condition) { if (!condition) LogError("Assertion failed"); }
        public static void Assert(bool condition, object message) { if (!condition) LogError(message); }
        /// <summary>
        /// All four overloads have empty bodies: Unity draws these lines in the editor's Scene
        /// view, but nothing is drawn here.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f) { }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f) { }
        /// <summary>
        /// An empty body: Unity pauses the editor here.
        /// </summary>
        public static void Break() { }
    }
}
