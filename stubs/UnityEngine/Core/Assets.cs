// Stand-in for Unity's assets (ScriptableObject, TextAsset, Sprite, Texture, AudioClip, Material, Shader, Font, VideoClip) and Resources.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            EngineLoop.Send(so, "Awake");
            EngineLoop.Send(so, "OnEnable");
            return so;
        }
        public static ScriptableObject CreateInstance(string className) => CreateInstance(DataLoader.FindType(className));
    }

    public class TextAsset : Object
    {
        readonly byte[] m_Bytes;
        public TextAsset() : this("") { }
        public TextAsset(string text) { m_Bytes = Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(byte[] bytes) { m_Bytes = bytes; }
        public string text
        {
            get
            {
                int skip = m_Bytes.Length >= 3 && m_Bytes[0] == 0xEF && m_Bytes[1] == 0xBB && m_Bytes[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(m_Bytes, skip, m_Bytes.Length - skip);
            }
        }
        public byte[] bytes => m_Bytes;
        public long dataSize => m_Bytes.Length;
        public override string ToString() => text;
    }

    public class Texture : Object
    {
        [SerializeField] internal int m_Width = 2, m_Height = 2;
        protected Texture() { }
        protected Texture(int width, int height) { m_Width = width; m_Height = height; }
        public virtual int width { get { return m_Width; } set { m_Width = value; } }
        public virtual int height { get { return m_Height; } set { m_Height = value; } }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; }
    }
    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
    public enum TextureWrapMode { Repeat = 0, Clamp = 1, Mirror = 2, MirrorOnce = 3 }
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public class Texture2D : Texture
    {
        public Texture2D() { }
        public Texture2D(int width, int height) { m_Width = width; m_Height = height; }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height) { }
        /// <summary>Keeps the encoded bytes; size read from a PNG header when present.</summary>
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length == 0) return false;
            m_Data = data;
            if (data.Length >= 24 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                m_Width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
                m_Height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
            }
            return true;
        }
        byte[] m_Data;
        /// <summary>
        /// Unity encodes the texture's pixels, but this stub hands back the bytes last given to
        /// LoadImage, whatever their format, or an empty array.
        /// </summary>
        public byte[] EncodeToPNG() => m_Data ?? new byte[0];
        /// <summary>
        /// An empty body here, whereas Unity uploads pending pixel changes to the GPU.
        /// </summary>
        public void Apply() { }
        public static Texture2D whiteTexture => new Texture2D(4, 4) { name = "UnityWhite" };
    }

    public sealed class Sprite : Object
    {
        [SerializeField] Texture2D m_Texture;
        [SerializeField] Rect m_Rect;
        [SerializeField] Vector2 m_Pivot;
        [SerializeField] float m_PixelsPerUnit = 100f;
        internal Sprite() { }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
            => new Sprite { m_Texture = texture, m_Rect = rect, m_Pivot = pivot, m_PixelsPerUnit = pixelsPerUnit, name = texture != null ? texture.name : "" };
        public Texture2D texture => m_Texture;
        public Rect rect => m_Rect;
        public Rect textureRect => m_Rect;
        public Vector2 pivot => m_Pivot;
        public float pixelsPerUnit => m_PixelsPerUnit;
        /// <summary>
        /// The centre is always zero in this stub, while Unity's sprite bounds shift with the
        /// pivot.
        /// </summary>
        public Bounds bounds => new Bounds(Vector3.zero, new Vector3(m_Rect.width / m_PixelsPerUnit, m_Rect.height / m_PixelsPerUnit, 0));
    }

    public sealed class AudioClip : Object
    {
        [SerializeField] internal float m_Length = 1f;
        public float length => m_Length;
        /// <summary>
        /// Frequency and channel count are fixed values here, whereas Unity reports each clip's
        /// real format.
        /// </summary>
        public int frequency => 44100;
        public int channels => 2;
        public int samples => (int)(m_Length * 44100);
        public bool LoadAudioData() => true;
    }

    public sealed class Shader : Object
    {
        static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
        /// <summary>
        /// Unity returns null for an unknown shader name, but this stub always returns a new Shader
        /// carrying the name.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
        public static int PropertyToID(string name) { lock (ids) { if (!ids.TryGetValue(name, out int id)) ids[name] = id = ids.Count + 1; return id; } }
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> m_Props = new Dictionary<string, object>();
        public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
        public Material(Material source) { shader = source.shader; name = source.name; foreach (var kv in source.m_Props) m_Props[kv.Key] = kv.Value; }
        internal Material() { }
        public Shader shader { get; set; }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public int renderQueue { get; set; } = 2000;
        /// <summary>
        /// Unity checks the shader's declared properties, but this stub reports only names already
        /// set on this material.
        /// </summary>
        public bool HasProperty(string name) => m_Props.ContainsKey(name);
        T Get<T>(string n, T d) => m_Props.TryGetValue(n, out object v) && v is T t ? t : d;
        public void SetFloat(string name, float value) => m_Props[name] = value;
        public float GetFloat(string name) => Get(name, 0f);
        public void SetInt(string name, int value) => m_Props[name] = (float)value;
        public int GetInt(string name) => (int)Get(name, 0f);
        public void SetColor(string name, Color value) => m_Props[name] = value;
        public Color GetColor(string name) => Get(name, Color.white);
        public void SetVector(string name, Vector4 value) => m_Props[name] = value;
        public Vector4 GetVector(string name) => Get(name, Vector4.zero);
        public void SetTexture(string name, Texture value) => m_Props[name] = value;
        public Texture GetTexture(string name) => Get<Texture>(name, null);
        public void EnableKeyword(string keyword) => m_Props["#" + keyword] = true;
        public void DisableKeyword(string keyword) => m_Props.Remove("#" + keyword);
    }

    public sealed class Font : Object
    {
        public Font() { }
        public Font(string name) { this.name = name; }
    }

    public static class Resources
    {
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        static readonly string[] textExtensions = { ".json", ".txt", ".csv", ".bytes", ".xml", ".html", ".htm", ".yaml" };
        static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");

        internal static void ResetCache() { cache.Clear(); }

        // path without extension → the file with one of the given extensions (case-insensitive as Unity on a phone's build)
        static string FindFile(string path, params string[] exts)
        {
            string dir = Path.GetDirectoryName(Path.Combine(Root, path));
            string file = Path.GetFileName(path);
            if (!Directory.Exists(dir)) dir = FindDir(path);
            if (dir == null) return null;
            foreach (string ext in exts)
            {
                string exact = Path.Combine(dir, file + ext);
                if (File.Exists(exact)) return exact;
            }
            foreach (string ext in exts)
                foreach (string f in Directory.GetFiles(dir))
                    if (string.Equals(Path.GetFileName(f), file + ext, StringComparison.OrdinalIgnoreCase)) return f;
            return null;
        }
        static string FindDir(string path)
        {
            string dir = Root;
            string parent = Path.GetDirectoryName(path.Replace('\\', '/')) ?? "";
            foreach (string part in parent.Split(new[] { '/', Path.DirectorySeparatorChar }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (!Directory.Exists(dir)) return null;
                string next = null;
                foreach (string d in Directory.GetDirectories(dir))
                    if (string.Equals(Path.GetFileName(d), part, StringComparison.OrdinalIgnoreCase)) { next = d; break; }
                if (next == null) return null;
                dir = next;
            }
            return Directory.Exists(dir) ? dir : null;
        }

        static bool IsArt(Type t) =>
            typeof(Object).IsAssignableFrom(t) && !t.IsAbstract && t.Assembly == typeof(Object).Assembly && t != typeof(Object)
            && !typeof(Component).IsAssignableFrom(t) && t != typeof(GameObject) && t != typeof(TextAsset) && !typeof(ScriptableObject).IsAssignableFrom(t);

        static Object Cached(string key, Func<Object> make)
        {
            if (cache.TryGetValue(key, out Object o) && o) return o;
            o = make();
            if (o != null) cache[key] = o;
            return o;
        }

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path, Type systemTypeInstance)
        {
            Type type = systemTypeInstance ?? typeof(Object);
            string f;
            bool any = type == typeof(Object);
            if ((any || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type)) && (f = FindFile(path, ".prefab.json")) != null)
            {
                var go = (GameObject)Cached("prefab|" + f, () => DataLoader.BuildPrefab(f));
                return any || type == typeof(GameObject) ? go : go?.GetComponent(type);
            }
            if ((any || typeof(ScriptableObject).IsAssignableFrom(type)) && (f = FindFile(path, ".asset.json")) != null)
            {
                Object so = Cached("asset|" + f, () => DataLoader.BuildAsset(f));
                return type.IsInstanceOfType(so) ? so : null;
            }
            if ((any || type == typeof(TextAsset)) && (f = FindFile(path, textExtensions)) != null)
                return Cached("text|" + f, () => new TextAsset(File.ReadAllBytes(f)) { name = Path.GetFileName(path) });
            // For art types with no file, this stub returns a cached placeholder named after the
            // path, whereas Unity's Load returns null for a missing resource.
            if (IsArt(type))
                return Cached("art|" + path + "|" + type.FullName, () => Placeholder(type, Path.GetFileName(path)));
            return null;
        }

        static Object Placeholder(Type type, string name)
        {
            Object o;
            if (type == typeof(Sprite)) o = Sprite.Create(new Texture2D(100, 100) { name = name }, new Rect(0, 0, 100, 100), new Vector2(0.5f, 0.5f));
            else if (type == typeof(Material)) o = new Material((Shader)null);
            else o = (Object)Activator.CreateInstance(type, true);
            if (o is Video.VideoClip vc) vc.m_Length = 3.0;
            o.name = name;
            return o;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            var list = new List<T>();
            foreach (Object o in LoadAll(path, typeof(T))) list.Add((T)o);
            return list.ToArray();
        }
        public static Object[] LoadAll(string path) => LoadAll(path, typeof(Object));
        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            var result = new List<Object>();
            string dir = Path.Combine(Root, path);
            if (!Directory.Exists(dir)) dir = FindDir(path.TrimEnd('/') + "/x");
            if (dir == null || !Directory.Exists(dir)) return result.ToArray();
            var files = new List<string>(Directory.GetFiles(dir, "*", SearchOption.AllDirectories));
            files.Sort(StringComparer.Ordinal);
            var seen = new HashSet<string>();
            foreach (string file in files)
            {
                string rel = Path.GetRelativePath(Root, file).Replace('\\', '/');
                if (rel.EndsWith(".meta")) continue;
                string noExt = rel.EndsWith(".prefab.json") ? rel.Substring(0, rel.Length - 12)
                             : rel.EndsWith(".asset.json") ? rel.Substring(0, rel.Length - 11)
                             : rel.Substring(0, rel.Length - Path.GetExtension(rel).Length);
                if (!seen.Add(noExt + "|" + Path.GetExtension(rel))) continue;
                Object o = IsArt(systemTypeInstance) ? Load(noExt, systemTypeInstance) : LoadFile(file, noExt, systemTypeInstance);
                if (o != null && systemTypeInstance.IsInstanceOfType(o)) result.Add(o);
            }
            return result.ToArray();
        }

        static Object LoadFile(string file, string noExt, Type type)
        {
            if (file.EndsWith(".prefab.json")) return Load(noExt, type == typeof(Object) ? typeof(GameObject) : type);
            if (file.EndsWith(".asset.json")) return Load(noExt, typeof(ScriptableObject));
            if (Array.IndexOf(textExtensions, Path.GetExtension(file).ToLowerInvariant()) >= 0 && (type == typeof(Object) || type == typeof(TextAsset)))
                return Cached("text|" + file, () => new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(noExt) });
            return null;
        }

        /// <summary>
        /// This stub does nothing, unlike Unity, which unloads the asset from memory.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload) { }
        public static AsyncOperation UnloadUnusedAssets() { var op = new AsyncOperation(); op.Complete(); return op; }
    }
}

namespace UnityEngine.Video
{
    public sealed class VideoClip : Object
    {
        [SerializeField] internal double m_Length = 3.0;
        public double length => m_Length;
        public ulong frameCount => (ulong)(m_Length * 30);
        public double frameRate => 30;
        /// <summary>
        /// The size is fixed at 1080 by 1920, whereas Unity reports each clip's real size.
        /// </summary>
        public uint width => 1080;
        public uint height => 1920;
        public string originalPath => name;
    }
}
