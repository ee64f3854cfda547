// Stands in for Unity's Resources (files under ProjectRoot/Assets/Resources) and PlayerPrefs (a JSON file).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly string[] textExtensions = { ".txt", ".csv", ".json", ".bytes", ".xml", ".html", ".htm", ".yaml", ".md", ".fnt" };
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        static readonly Dictionary<string, Type> scriptTypes = new Dictionary<string, Type>();
        static SortedDictionary<string, List<string>> index;

        static string Root => Path.Combine(Engine.ProjectRoot, "Assets", "Resources");

        internal static void ClearCache()
        {
            index = null;
            cache.Clear();
        }

        /// <summary>Resources path (lower case, no extension) -> files, read once per ProjectRoot or Reset.</summary>
        static SortedDictionary<string, List<string>> Index
        {
            get
            {
                if (index != null) return index;
                index = new SortedDictionary<string, List<string>>(StringComparer.Ordinal);
                string root = Root;
                if (!Directory.Exists(root)) return index;
                foreach (string file in Directory.EnumerateFiles(root, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
                {
                    if (file.EndsWith(".meta", StringComparison.OrdinalIgnoreCase)) continue;
                    string key = Key(ResourcePath(file));
                    if (!index.TryGetValue(key, out var files)) index[key] = files = new List<string>();
                    files.Add(file);
                }
                return index;
            }
        }

        static string Key(string path) => (path ?? "").Replace('\\', '/').Trim('/').ToLowerInvariant();

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        public static Object Load(string path, Type systemTypeInstance)
            => Index.TryGetValue(Key(path), out var files) ? Pick(files, systemTypeInstance) : null;

        /// <summary>Every asset of that type at the path or anywhere below the folder it names.</summary>
        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            string key = Key(path);
            return Index.Where(kv => key == "" || kv.Key == key || kv.Key.StartsWith(key + "/"))
                .Select(kv => Pick(kv.Value, systemTypeInstance)).Where(o => o != null).ToArray();
        }

        static Object Pick(List<string> files, Type type)
        {
            foreach (string f in files.OrderBy(f => Path.GetExtension(f).ToLowerInvariant() == ".asset" ? 0 : 1))
            {
                Object o = LoadFile(f, type);
                if (o != null) return o;
            }
            return null;
        }

        static Object LoadFile(string file, Type type)
        {
            string ext = Path.GetExtension(file).ToLowerInvariant();
            string name = Path.GetFileNameWithoutExtension(file);
            if (ext == ".asset")
            {
                if (!type.IsAssignableFrom(typeof(ScriptableObject)) && !typeof(ScriptableObject).IsAssignableFrom(type)) return null;
                Object so = LoadAsset(file);
                return type.IsInstanceOfType(so) ? so : null;
            }
            if (textExtensions.Contains(ext))
            {
                if (!type.IsAssignableFrom(typeof(TextAsset))) return null;
                if (!cache.TryGetValue(file, out Object text))
                    cache[file] = text = new TextAsset(File.ReadAllBytes(file)) { name = name, m_ResourcePath = ResourcePath(file) };
                return text;
            }
            Type art = type != typeof(Object) ? type
                : ext == ".wav" || ext == ".mp3" || ext == ".ogg" ? typeof(AudioClip)
                : ext == ".mat" ? typeof(Material) : typeof(Texture2D);
            // Audio, material and picture files come back as blank objects of the type, holding
            // none of the file's data, whereas Unity's Load returns the asset's contents.
            return IsArt(art) ? Placeholder(file + "|" + art.FullName, art, name, ResourcePath(file)) : null;
        }

        static string ResourcePath(string file)
        {
            string rel = Path.GetRelativePath(Root, file).Replace('\\', '/');
            return rel.Substring(0, rel.Length - Path.GetExtension(rel).Length);
        }

        static bool IsArt(Type t) => typeof(Object).IsAssignableFrom(t) && !t.IsAbstract
            && !typeof(ScriptableObject).IsAssignableFrom(t) && !typeof(Component).IsAssignableFrom(t)
            && t != typeof(GameObject) && t != typeof(TextAsset);

        static Object Placeholder(string key, Type type, string name, string path)
        {
            if (!cache.TryGetValue(key, out Object o))
                cache[key] = o = (Object)Activator.CreateInstance(type, true);
            o.name = name;
            o.m_ResourcePath = path;
            return o;
        }

        /// <summary>.asset: JSON of the serialized fields plus "m_Script": the ScriptableObject class name.</summary>
        static Object LoadAsset(string file)
        {
            if (cache.TryGetValue(file, out Object done)) return done;
            using JsonDocument doc = Serializer.Parse(File.ReadAllText(file));
            string script = doc.RootElement.TryGetProperty("m_Script", out JsonElement s) ? s.GetString() : null;
            Type type = ScriptType(script);
            if (type == null)
            {
                Debug.LogError("Resources: " + ResourcePath(file) + ".asset names no ScriptableObject class ('" + script + "')");
                return null;
            }
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = Path.GetFileNameWithoutExtension(file);
            so.m_ResourcePath = ResourcePath(file);
            cache[file] = so;
            Serializer.ReadObject(doc.RootElement, so);
            Serializer.FillNulls(so);
            Engine.AddScriptableObject(so);
            return so;
        }

        static Type ScriptType(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            lock (scriptTypes)
            {
                if (scriptTypes.TryGetValue(name, out Type t)) return t;
                var candidates = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic)
                    .SelectMany(a => { try { return a.GetTypes(); } catch (System.Reflection.ReflectionTypeLoadException e) { return e.Types.Where(x => x != null); } })
                    .Where(x => typeof(ScriptableObject).IsAssignableFrom(x) && (x.FullName == name || x.Name == name)).ToList();
                t = candidates.FirstOrDefault(x => x.FullName == name) ?? candidates.FirstOrDefault();
                if (t != null) scriptTypes[name] = t;
                return t;
            }
        }

        /// <summary>An Object-typed field's value in JSON: the asset at that path, or a blank art placeholder named by it.</summary>
        internal static Object LoadReference(string path, Type type)
        {
            if (string.IsNullOrEmpty(path)) return null;
            Object o = Load(path, type);
            if (o != null) return o;
            if (IsArt(type)) return Placeholder("missing:" + path + "|" + type.FullName, type, path, path);
            Debug.LogWarning("Resources: no " + type.Name + " at '" + path + "'");
            return null;
        }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string loadedFrom;

        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
        static Dictionary<string, string> Values
        {
            get
            {
                if (values == null || loadedFrom != FilePath) Reload();
                return values;
            }
        }

        internal static void Reload()
        {
            loadedFrom = FilePath;
            values = new Dictionary<string, string>();
            if (!File.Exists(loadedFrom)) return;
            try
            {
                var kinds = JsonSerializer.Deserialize<Dictionary<string, Dictionary<string, string>>>(File.ReadAllText(loadedFrom));
                values = kinds?.GetValueOrDefault("string") ?? values;
            }
            catch (Exception e) { Debug.LogError("PlayerPrefs: cannot read " + loadedFrom + ": " + e.Message); }
        }

        static void Save()
        {
            var kinds = new Dictionary<string, Dictionary<string, string>> { ["string"] = Values };
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(loadedFrom, JsonSerializer.Serialize(kinds, new JsonSerializerOptions { WriteIndented = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }));
        }

        /// <summary>
        /// Each SetString rewrites the whole JSON file at once; Unity keeps changes in memory until
        /// PlayerPrefs.Save or quit.
        /// </summary>
        public static void SetString(string key, string value) { Values[key] = value ?? ""; Save(); }
        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out string v) ? v : defaultValue;
    }
}
