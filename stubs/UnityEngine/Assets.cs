// Stands in for Unity's asset types and loading: TextAsset, Resources, AssetBundle (+ requests, manifest),
// ResourceRequest, JsonUtility, and the stand-in's AssetRoots (folders the host registers). An asset is found
// by the path the code asks for under a root (case-insensitive; as given, without extension, with ".json";
// "Resources/" folders and an "Assets/" prefix are looked through). A ScriptableObject is read from its JSON
// file with Unity's field rules; a TextAsset holds a file's bytes; a prefab/GameObject is a blank placeholder
// named after the asset; sprites, textures, clips, materials, ... are blank objects with their names.
// Files under a StreamingAssets folder are no assets (as in Unity): they are the package's files, read as such.
// An AssetBundle is its file (or downloaded bytes); the manifest bundle's file is a JSON object naming each
// bundle with the list of all its dependencies, e.g. {"BundleAssets/ttableroot.ab": []}.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        byte[] m_Bytes;
        string m_Text;
        public TextAsset() : this("") { }
        public TextAsset(string text) { m_Text = text ?? ""; }
        internal TextAsset(byte[] bytes, string name) { m_Bytes = bytes; m_Name = name; }
        public string text => m_Text ?? (m_Text = Encoding.UTF8.GetString(m_Bytes ?? new byte[0]));
        public byte[] bytes => m_Bytes ?? (m_Bytes = Encoding.UTF8.GetBytes(m_Text ?? ""));
        public override string ToString() => text;
    }

    /// <summary>Stand-in infrastructure (not a Unity name): the folders assets are read from, in lookup order.</summary>
    public static class AssetRoots
    {
        static readonly List<string> s_Roots = new List<string>();
        static Dictionary<string, string> s_Index, s_ByName;
        public static IReadOnlyList<string> All => s_Roots;
        public static void Add(string dir)
        {
            lock (s_Roots) { var full = Path.GetFullPath(dir); if (!s_Roots.Contains(full)) s_Roots.Add(full); s_Index = null; }
        }
        public static void Clear() { lock (s_Roots) { s_Roots.Clear(); s_Index = null; } AssetStore.ClearCache(); }

        static string Norm(string p) => (p ?? "").Replace('\\', '/').Trim().TrimStart('/').ToLowerInvariant();
        static string StripExt(string p) { var s = p.LastIndexOf('/'); var d = p.LastIndexOf('.'); return d > s + 1 ? p.Substring(0, d) : p; }

        static void BuildIndex()
        {
            var idx = new Dictionary<string, string>(); var byName = new Dictionary<string, string>();
            foreach (var root in s_Roots)
            {
                if (!Directory.Exists(root)) continue;
                foreach (var f in Directory.EnumerateFiles(root, "*", SearchOption.AllDirectories))
                {
                    var rel = Norm(Path.GetRelativePath(root, f));
                    if (f.EndsWith(".meta", StringComparison.OrdinalIgnoreCase) || rel.StartsWith("streamingassets/", StringComparison.Ordinal)) continue;
                    var keys = new List<string> { rel, "assets/" + rel };
                    var r = rel.LastIndexOf("resources/", StringComparison.Ordinal);
                    if (r == 0 || r > 0 && rel[r - 1] == '/') keys.Add(rel.Substring(r + 10));
                    foreach (var k in keys) { idx.TryAdd(k, f); idx.TryAdd(StripExt(k), f); }
                    byName.TryAdd(StripExt(rel.Substring(rel.LastIndexOf('/') + 1)), f);
                }
            }
            s_ByName = byName; s_Index = idx;
        }

        /// <summary>The file standing for the asset path, or null.</summary>
        internal static string Resolve(string path)
        {
            if (string.IsNullOrEmpty(path)) return null;
            if (Path.IsPathRooted(path) && File.Exists(path)) return path;
            lock (s_Roots)
            {
                if (s_Index == null) BuildIndex();
                var p = Norm(path);
                foreach (var c in new[] { p, p + ".json", StripExt(p), StripExt(p) + ".json" })
                    if (s_Index.TryGetValue(c, out var f)) return f;
                if (p.IndexOf('/') < 0 && s_ByName.TryGetValue(StripExt(p), out var n)) return n;
                return null;
            }
        }

        /// <summary>The asset paths (as index keys, below Resources folders) under a folder.</summary>
        internal static IEnumerable<string> Under(string folder)
        {
            lock (s_Roots)
            {
                if (s_Index == null) BuildIndex();
                var p = Norm(folder).TrimEnd('/');
                var pre = p.Length == 0 ? "" : p + "/";
                return s_Index.Where(kv => kv.Key.StartsWith(pre, StringComparison.Ordinal) && kv.Key.Contains('.')).Select(kv => kv.Value).Distinct().ToList();
            }
        }
    }

    /// <summary>Reads assets for Resources and AssetBundle (see the file comment).</summary>
    internal static class AssetStore
    {
        static readonly Dictionary<(string, Type), Object> s_Cache = new Dictionary<(string, Type), Object>();
        internal static void ClearCache() { lock (s_Cache) s_Cache.Clear(); }
        internal static string AssetName(string path) { var p = (path ?? "").Replace('\\', '/'); p = p.Substring(p.LastIndexOf('/') + 1); var d = p.LastIndexOf('.'); return d > 0 ? p.Substring(0, d) : p; }

        internal static Object Load(string path, Type type)
        {
            type = type ?? typeof(Object);
            var key = ((path ?? "").Replace('\\', '/').ToLowerInvariant(), type);
            lock (s_Cache) if (s_Cache.TryGetValue(key, out var c) && c) return c;
            var o = LoadUncached(path, type);
            if (o != null) lock (s_Cache) s_Cache[key] = o;
            return o;
        }

        static Object LoadUncached(string path, Type type)
        {
            var name = AssetName(path);
            var file = AssetRoots.Resolve(path);
            if (typeof(TextAsset).IsAssignableFrom(type))
            {
                if (file == null) { Debug.LogWarning("[assets] no file for TextAsset '" + path + "'"); return null; }
                return new TextAsset(File.ReadAllBytes(file), name);
            }
            if (typeof(ScriptableObject).IsAssignableFrom(type) || type == typeof(Object) && file != null && file.EndsWith(".json", StringComparison.OrdinalIgnoreCase))
            {
                Type t = type;
                JObject json = null;
                if (file != null)
                {
                    try { json = JObject.Parse(File.ReadAllText(file)); }
                    catch (Exception e) { if (type == typeof(Object)) return new TextAsset(File.ReadAllBytes(file), name); Debug.LogError("[assets] bad JSON in " + file + ": " + e.Message); }
                    var tn = (string)(json?["$type"] ?? json?["m_Script"]);
                    if (tn != null) t = FindType(tn) ?? t;
                }
                if (t == typeof(Object)) return file != null ? new TextAsset(File.ReadAllBytes(file), name) : null;
                if (t.IsAbstract) return null;
                var so = (ScriptableObject)RuntimeHelpersNew(t);
                so.m_Name = name;
                if (json != null) UnityJson.Populate(json, so);
                else Debug.LogWarning("[assets] no file for " + t.Name + " '" + path + "': blank instance");
                Messages.Send(so, "Awake", null);
                Messages.Send(so, "OnEnable", null);
                return so;
            }
            return Blank(path, type, file);
        }

        /// <summary>A blank placeholder of the asked type named after the asset (a GameObject placeholder for prefabs).</summary>
        internal static Object Blank(string path, Type type, string file = null)
        {
            var name = AssetName(path);
            // Asked as a plain Object, the asset's kind follows its (placeholder) file's extension, as the import does.
            if (type == typeof(Object))
                type = Path.GetExtension(file ?? path ?? "").ToLowerInvariant() switch
                {
                    ".spriteatlas" => typeof(UnityEngine.U2D.SpriteAtlas),
                    ".png" or ".jpg" or ".tga" => typeof(Texture2D),
                    ".mat" => typeof(Material),
                    ".mp3" or ".wav" or ".ogg" => typeof(AudioClip),
                    _ => type,
                };
            if (type == typeof(Object) || type == typeof(GameObject)) return GameObject.CreatePlaceholderAsset(name);
            if (typeof(Component).IsAssignableFrom(type)) return GameObject.CreatePlaceholderAsset(name).GetComponent(type);
            if (type == typeof(Texture) || type == typeof(Texture2D)) return new Texture2D(2, 2) { m_Name = name };
            if (type == typeof(Sprite)) return Sprite.Blank(name);
            if (type == typeof(Material)) return new Material((Shader)null) { m_Name = name };
            if (type == typeof(Shader)) return new Shader(name);
            if (type == typeof(AudioClip)) return new AudioClip { m_Name = name };
            if (type.IsAbstract || !typeof(Object).IsAssignableFrom(type)) return null;
            var o = (Object)RuntimeHelpersNew(type);
            o.m_Name = name;
            return o;
        }

        internal static object RuntimeHelpersNew(Type t)
        {
            var ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return ctor != null ? ctor.Invoke(null) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
        }

        internal static Type FindType(string name)
        {
            foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
            {
                var t = a.GetType(name, false);
                if (t != null) return t;
            }
            foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] ts; try { ts = a.GetTypes(); } catch (ReflectionTypeLoadException e) { ts = e.Types.Where(x => x != null).ToArray(); }
                var t = ts.FirstOrDefault(x => x.Name == name);
                if (t != null) return t;
            }
            return null;
        }

        internal static bool ExtensionFits(string file, Type type)
        {
            var ext = Path.GetExtension(file).ToLowerInvariant();
            if (typeof(Texture).IsAssignableFrom(type) || type == typeof(Sprite)) return ext == ".png" || ext == ".jpg" || ext == ".jpeg" || ext == ".tga" || ext == ".psd";
            if (typeof(ScriptableObject).IsAssignableFrom(type)) return ext == ".json" || ext == ".asset";
            return true;
        }
    }

    /// <summary>JSON with Unity's serialization rules: public and [SerializeField] fields (not properties);
    /// a UnityEngine.Object field is written as its asset path/name and read by loading that asset.</summary>
    internal static class UnityJson
    {
        sealed class Resolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type t)
            {
                if (t.Assembly == typeof(object).Assembly || t.Namespace != null && t.Namespace.StartsWith("System")) return base.GetSerializableMembers(t);
                var list = new List<MemberInfo>();
                for (var x = t; x != null && x != typeof(object) && x != typeof(Object) && x != typeof(ScriptableObject) && x != typeof(MonoBehaviour) && x != typeof(Behaviour) && x != typeof(Component); x = x.BaseType)
                    foreach (var f in x.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if ((f.Attributes & FieldAttributes.NotSerialized) == 0 && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !typeof(Delegate).IsAssignableFrom(f.FieldType))
                            list.Add(f);
                return list;
            }
            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization ms)
            {
                var p = base.CreateProperty(member, ms);
                p.Readable = true; p.Writable = true;
                if (member.Name.StartsWith("<") && member.Name.Contains(">k__BackingField")) p.PropertyName = member.Name.Substring(1, member.Name.IndexOf('>') - 1);
                return p;
            }
            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                var c = base.CreateObjectContract(objectType);
                if (c.DefaultCreator == null && !objectType.IsAbstract && !objectType.IsInterface)
                    c.DefaultCreator = () => AssetStore.RuntimeHelpersNew(objectType);
                return c;
            }
        }

        sealed class ObjectRefConverter : JsonConverter
        {
            public override bool CanConvert(Type t) => typeof(Object).IsAssignableFrom(t);
            public override object ReadJson(JsonReader reader, Type t, object existing, JsonSerializer serializer)
            {
                var tok = JToken.Load(reader);
                if (tok.Type == JTokenType.Null) return null;
                if (tok.Type == JTokenType.String) { var s = (string)tok; return s.Length == 0 ? null : AssetStore.Load(s, t); }
                if (tok is JObject jo)
                {
                    if (typeof(ScriptableObject).IsAssignableFrom(t) && !t.IsAbstract)
                    {
                        var so = (ScriptableObject)AssetStore.RuntimeHelpersNew(t);
                        so.m_Name = (string)jo["name"] ?? "";
                        Populate(jo, so); return so;
                    }
                    var n = (string)jo["name"] ?? (string)jo["path"];
                    return n == null ? null : AssetStore.Load(n, t);
                }
                return null;
            }
            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                var o = value as Object;
                if (!o) writer.WriteNull(); else writer.WriteValue(o.name);
            }
        }

        internal static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ContractResolver = new Resolver(),
            Converters = { new ObjectRefConverter() },
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            MissingMemberHandling = MissingMemberHandling.Ignore,
            NullValueHandling = NullValueHandling.Include,
        };
        static readonly JsonSerializer s_Serializer = JsonSerializer.Create(Settings);

        internal static void Populate(JObject json, object target)
        {
            json.Remove("$type"); json.Remove("m_Script");
            using (var r = json.CreateReader()) s_Serializer.Populate(r, target);
        }
        internal static object FromJson(string json, Type t) => JsonConvert.DeserializeObject(json, t, Settings);
    }

    /// <summary>Unity's JsonUtility (Unity's field rules, by the stand-in's JSON reader).</summary>
    public static class JsonUtility
    {
        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            if (typeof(ScriptableObject).IsAssignableFrom(type) || typeof(MonoBehaviour).IsAssignableFrom(type))
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            return UnityJson.FromJson(json, type);
        }
    }

    public class ResourceRequest : AsyncOperation
    {
        internal Object m_Asset;
        public Object asset => m_Asset;
    }

    public static class Resources
    {
        public static Object Load(string path) => Load(path, typeof(Object));
        /// <summary>
        /// Unlike Unity, which looks only in Resources folders and returns null for a missing
        /// asset, any file under AssetRoots is found here, and a path with no file still gives a
        /// blank object for most types other than TextAsset.
        /// </summary>
        public static Object Load(string path, Type systemTypeInstance) => AssetStore.Load(path, systemTypeInstance);
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object[] LoadAll(string path) => LoadAll(path, typeof(Object));
        public static Object[] LoadAll(string path, Type systemTypeInstance)
            => AssetRoots.Under(path).Where(f => AssetStore.ExtensionFits(f, systemTypeInstance)).Select(f => AssetStore.Load(f, systemTypeInstance)).Where(o => o != null).ToArray();
        public static T[] LoadAll<T>(string path) where T : Object => LoadAll(path, typeof(T)).OfType<T>().ToArray();
        /// <summary>
        /// Does nothing here; Unity frees the given asset's loaded data.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload) { }
        /// <summary>
        /// Frees nothing here: the operation only finishes on the next frame, whereas Unity unloads
        /// assets that nothing references.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { var op = new AsyncOperation(); op.FinishNextFrame(); return op; }
    }

    public class AssetBundleRequest : ResourceRequest { }
    public class AssetBundleCreateRequest : AsyncOperation { }

    public struct Hash128 : IEquatable<Hash128>
    {
        ulong m_A, m_B;
        public static Hash128 Compute(string data) { var b = System.Security.Cryptography.MD5.HashData(Encoding.UTF8.GetBytes(data ?? "")); return new Hash128 { m_A = BitConverter.ToUInt64(b, 0), m_B = BitConverter.ToUInt64(b, 8) }; }
        public override string ToString() => m_A.ToString("x16") + m_B.ToString("x16");
        public bool Equals(Hash128 o) => m_A == o.m_A && m_B == o.m_B;
        public override bool Equals(object o) => o is Hash128 h && Equals(h);
        public override int GetHashCode() => m_A.GetHashCode() ^ m_B.GetHashCode();
    }

    /// <summary>The manifest, read from its bundle's file (see the file comment).</summary>
    public class AssetBundleManifest : Object
    {
        readonly Dictionary<string, string[]> m_Bundles;
        internal AssetBundleManifest(byte[] json)
        {
            m_Name = "AssetBundleManifest";
            m_Bundles = JsonConvert.DeserializeObject<Dictionary<string, string[]>>(Encoding.UTF8.GetString(json)) ?? new Dictionary<string, string[]>();
        }
        public string[] GetAllAssetBundles() => m_Bundles.Keys.ToArray();
        public string[] GetAllDependencies(string assetBundleName) => m_Bundles.TryGetValue(assetBundleName, out var deps) ? deps : new string[0];
        /// <summary>
        /// An MD5 of the bundle name here, so it never changes with a bundle's content, unlike
        /// Unity's hash, which is taken from the built bundle.
        /// </summary>
        public Hash128 GetAssetBundleHash(string assetBundleName) => Hash128.Compute(assetBundleName);
    }

    /// <summary>A bundle stand-in: a bundle file (or downloaded bytes) loads, and its assets are found through AssetRoots by
    /// name/path; the manifest bundle's manifest is read from its bytes.</summary>
    public class AssetBundle : Object
    {
        static readonly Dictionary<string, AssetBundle> s_Loaded = new Dictionary<string, AssetBundle>();
        internal string m_Path;
        byte[] m_Bytes;
        internal AssetBundle() { }
        internal static AssetBundle Open(string path, byte[] bytes = null)
        {
            var key = (path ?? "").Replace('\\', '/');
            lock (s_Loaded)
            {
                // A second open of a path already loaded returns the same bundle here; Unity
                // refuses to load a bundle that is already loaded and returns null.
                if (s_Loaded.TryGetValue(key, out var b) && b) return b;
                b = new AssetBundle { m_Path = key, m_Name = Path.GetFileName(key), m_Bytes = bytes };
                s_Loaded[key] = b;
                return b;
            }
        }
        /// <summary>As Unity's: null where no file is; the stand-in logs the file it opens.</summary>
        public static AssetBundle LoadFromFile(string path)
        {
            // Only existence is checked: the contents are not read, so any file opens as a bundle,
            // whereas Unity returns null for a file that is not a valid bundle.
            if (!File.Exists(path)) return null;
            Debug.Log("[assets] bundle " + path);
            return Open(path);
        }
        /// <summary>
        /// Opens the path even when no file exists there, whereas Unity's request ends with no
        /// bundle.
        /// </summary>
        public static AssetBundleCreateRequest LoadFromFileAsync(string path) { Open(path); var r = new AssetBundleCreateRequest(); r.FinishNextFrame(); return r; }
        /// <summary>
        /// The bytes are kept but not parsed, so any array gives a bundle, while Unity returns null
        /// for data that is not a bundle.
        /// </summary>
        public static AssetBundle LoadFromMemory(byte[] binary) => Open("memory:" + (binary?.Length ?? 0) + ":" + Guid.NewGuid(), binary);

        /// <summary>
        /// Always true here; Unity's Contains is true only for an asset the bundle holds.
        /// </summary>
        public bool Contains(string name) => true;
        public Object LoadAsset(string name) => LoadAsset(name, typeof(Object));
        /// <summary>
        /// The bundle's own contents play no part: any asset AssetRoots resolves loads from every
        /// bundle, where Unity finds only assets built into this bundle.
        /// </summary>
        public Object LoadAsset(string name, Type type) => type == typeof(AssetBundleManifest) ? new AssetBundleManifest(m_Bytes ?? File.ReadAllBytes(m_Path)) : AssetStore.Load(name, type ?? typeof(Object));
        public T LoadAsset<T>(string name) where T : Object => LoadAsset(name, typeof(T)) as T;
        public AssetBundleRequest LoadAssetAsync(string name) => LoadAssetAsync(name, typeof(Object));
        public AssetBundleRequest LoadAssetAsync(string name, Type type)
        {
            var a = LoadAsset(name, type);
            var r = new AssetBundleRequest { m_Asset = a };
            r.FinishNextFrame(); return r;
        }
        /// <summary>
        /// Empty here, unlike Unity, which returns every asset in the bundle.
        /// </summary>
        public Object[] LoadAllAssets() => new Object[0];
        /// <summary>
        /// Empty here, unlike Unity, which lists the names of the bundle's assets.
        /// </summary>
        public string[] GetAllAssetNames() => new string[0];
        /// <summary>
        /// The unloadAllLoadedObjects flag is ignored: assets loaded through the bundle stay,
        /// unlike Unity with true, which destroys them.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects) { lock (s_Loaded) s_Loaded.Remove(m_Path ?? ""); m_Destroyed = true; }
    }
}
