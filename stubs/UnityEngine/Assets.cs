// Stand-in for UnityEngine's assets and their loading (Resources, TextAsset, Sprite, Texture2D, Font, Material, WWW, AssetBundle, Caching).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    public static class Resources
    {
        internal static readonly Dictionary<string, Object> s_registered = new Dictionary<string, Object>();
        static readonly Dictionary<string, Object> s_cache = new Dictionary<string, Object>();
        static string[] s_roots = new string[0];
        static readonly string[] s_textExt = { ".csv", ".txt", ".bytes", ".json" }, s_imageExt = { ".png", ".jpg" };

        internal static void Reset(string[] roots)
        {
            s_registered.Clear();
            s_cache.Clear();
            s_roots = roots ?? new string[0];
        }

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        public static Object Load(string path, Type systemTypeInstance)
        {
            Type t = systemTypeInstance ?? typeof(Object);
            Object o = null;
            if (t.IsAssignableFrom(typeof(TextAsset))) o = FromFile(path, "text", s_textExt, typeof(TextAsset));
            if (o == null && t.IsAssignableFrom(typeof(Sprite))) o = FromFile(path, "sprite", s_imageExt, typeof(Sprite));
            else if (o == null && t == typeof(Texture2D)) o = FromFile(path, "texture", s_imageExt, typeof(Texture2D));
            if (o == null && s_registered.TryGetValue(path, out Object a) && !Object.IsNull(a) && t.IsInstanceOfType(a)) o = a;
            return o;
        }

        /// <summary>
        /// Frees nothing and returns an operation that is already done, unlike Unity, where
        /// UnloadUnusedAssets unloads unreferenced assets and finishes over later frames.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { m_done = true, m_progress = 1f }; }

        static Object FromFile(string path, string kind, string[] exts, Type type)
        {
            string key = kind + ":" + path;
            if (s_cache.TryGetValue(key, out Object o) && !Object.IsNull(o)) return o;
            string file = FindFile(path, exts);
            if (file == null) return null;
            string name = Path.GetFileNameWithoutExtension(file);
            if (type == typeof(TextAsset)) o = new TextAsset(name, File.ReadAllBytes(file));
            else o = Placeholder(type, name);
            if (o is Sprite sp) sp.rect = PngRect(File.ReadAllBytes(file));
            return s_cache[key] = o;
        }

        static string FindFile(string path, string[] exts)
        {
            foreach (string root in s_roots)
                foreach (string ext in exts)
                {
                    string f = Path.Combine(root, path + ext);
                    if (File.Exists(f)) return f;
                }
            return null;
        }

        // PNG の IHDR から大きさを読む
        static Rect PngRect(byte[] b)
        {
            if (b.Length < 24) return new Rect(0, 0, 1, 1);
            return new Rect(0, 0, b[16] << 24 | b[17] << 16 | b[18] << 8 | b[19], b[20] << 24 | b[21] << 16 | b[22] << 8 | b[23]);
        }

        internal static Object Placeholder(Type t, string name)
        {
            Object o = t == typeof(Texture2D) ? new Texture2D(1, 1) : (Object)Activator.CreateInstance(t, true);
            o.m_name = name;
            return o;
        }
    }

    public class TextAsset : Object
    {
        readonly byte[] m_bytes;
        string m_text;
        public TextAsset() : this("") { }
        public TextAsset(string text) { m_text = text; m_bytes = Encoding.UTF8.GetBytes(text); }
        internal TextAsset(string name, byte[] bytes) { m_name = name; m_bytes = bytes; }
        public string text
        {
            get
            {
                if (m_text == null)
                    using (StreamReader r = new StreamReader(new MemoryStream(m_bytes), Encoding.UTF8, true)) m_text = r.ReadToEnd();
                return m_text;
            }
        }
        public byte[] bytes { get { return m_bytes; } }
    }

    public sealed class Sprite : Object
    {
        internal Sprite() { }
        public Rect rect { get; internal set; } = new Rect(0, 0, 1, 1);
    }

    public sealed class Font : Object
    {
        public Font() { }
        public Font(string name) { m_name = name; }
    }

    public enum TextureFormat { RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public class Texture2D : Object
    {
        readonly int m_width, m_height;
        public Texture2D(int width, int height) { m_width = width; m_height = height; }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height) { }
        public int width { get { return m_width; } }
        public int height { get { return m_height; } }
        /// <summary>
        /// Copies no pixels in this stub, unlike Unity, where ReadPixels reads from the active
        /// render target into the texture.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY) { }
        public void Apply() { }
        /// <summary>
        /// Always returns a black PNG of the texture's size in this stub, unlike Unity, which
        /// encodes the texture's actual pixels.
        /// </summary>
        public byte[] EncodeToPNG() { return BlankPng(m_width, m_height); }

        // A valid all-black RGB PNG of the given size.
        internal static byte[] BlankPng(int w, int h)
        {
            w = Math.Max(1, w); h = Math.Max(1, h);
            MemoryStream z = new MemoryStream();
            using (ZLibStream zs = new ZLibStream(z, CompressionLevel.Optimal, true))
            {
                byte[] row = new byte[1 + 3 * w];
                for (int y = 0; y < h; y++) zs.Write(row, 0, row.Length);
            }
            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            byte[] ihdr = new byte[13];
            Put32(ihdr, 0, (uint)w); Put32(ihdr, 4, (uint)h);
            ihdr[8] = 8; ihdr[9] = 2;
            Chunk(png, "IHDR", ihdr);
            Chunk(png, "IDAT", z.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }
        static void Put32(byte[] b, int i, uint v) { b[i] = (byte)(v >> 24); b[i + 1] = (byte)(v >> 16); b[i + 2] = (byte)(v >> 8); b[i + 3] = (byte)v; }
        static void Chunk(Stream s, string type, byte[] data)
        {
            byte[] head = new byte[8];
            Put32(head, 0, (uint)data.Length);
            Encoding.ASCII.GetBytes(type, 0, 4, head, 4);
            uint crc = 0xFFFFFFFFu;
            for (int i = 4; i < 8 + data.Length; i++)
            {
                crc ^= i < 8 ? head[i] : data[i - 8];
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320u ^ (crc >> 1) : crc >> 1;
            }
            byte[] tail = new byte[4];
            Put32(tail, 0, ~crc);
            s.Write(head, 0, 8); s.Write(data, 0, data.Length); s.Write(tail, 0, 4);
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, Color> m_colors = new Dictionary<string, Color>();
        readonly Dictionary<string, Vector2> m_offsets = new Dictionary<string, Vector2>();
        readonly HashSet<string> m_keywords = new HashSet<string>();
        internal Material() { }
        public Material(Material source)
        {
            m_name = source.m_name;
            foreach (KeyValuePair<string, Color> kv in source.m_colors) m_colors[kv.Key] = kv.Value;
            foreach (KeyValuePair<string, Vector2> kv in source.m_offsets) m_offsets[kv.Key] = kv.Value;
            m_keywords.UnionWith(source.m_keywords);
        }
        internal override Object CloneAsset() { return new Material(this); }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public void SetColor(string name, Color value) { m_colors[name] = value; }
        public Color GetColor(string name) { return m_colors.TryGetValue(name, out Color c) ? c : Color.white; }
        public void EnableKeyword(string keyword) { m_keywords.Add(keyword); }
        public bool IsKeywordEnabled(string keyword) { return m_keywords.Contains(keyword); }
        public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
        public void SetTextureOffset(string name, Vector2 value) { m_offsets[name] = value; }
        public Vector2 GetTextureOffset(string name) { return m_offsets.TryGetValue(name, out Vector2 v) ? v : Vector2.zero; }
    }

    // The game's download server, without network: a bundle arrives after three frames and is cached from then on
    // (after EngineHost.FailDownloads the next downloads end in that error instead).
    public sealed class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly List<WWW> s_pending = new List<WWW>();
        internal static string s_error;
        const int DownloadFrames = 3;
        string m_url, m_error;
        int m_version, m_left;
        AssetBundle m_bundle;

        public static WWW LoadFromCacheOrDownload(string url, int version)
        {
            WWW w = new WWW { m_url = url, m_version = version };
            if (!Caching.IsVersionCached(url, version)) { w.m_left = DownloadFrames; w.m_error = s_error; s_pending.Add(w); }
            return w;
        }
        public bool isDone { get { return m_left == 0; } }
        public float progress { get { return (DownloadFrames - m_left) / (float)DownloadFrames; } }
        public string error { get { return isDone ? m_error : null; } }
        public AssetBundle assetBundle { get { return isDone ? m_bundle ?? (m_bundle = new AssetBundle { m_name = m_url }) : null; } }
        public override bool keepWaiting { get { return !isDone; } }
        public void Dispose() { s_pending.Remove(this); }

        internal static void Tick()
        {
            foreach (WWW w in s_pending.ToArray())
                if (--w.m_left == 0) { s_pending.Remove(w); if (w.m_error == null) Caching.Store(w.m_url, w.m_version); }
        }
        internal static void Reset() { s_pending.Clear(); s_error = null; Caching.s_memory.Clear(); }
    }

    public static class Caching
    {
        internal static readonly HashSet<string> s_memory = new HashSet<string>();

        static string Key(string url, int version)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char c in url) sb.Append(char.IsLetterOrDigit(c) || c == '.' || c == '-' ? c : '_');
            return sb + "_" + version;
        }
        static string Marker(string key)
        {
            return string.IsNullOrEmpty(Application.persistentDataPath) ? null : Path.Combine(Application.persistentDataPath, "cache", key);
        }
        public static bool IsVersionCached(string url, int version)
        {
            string key = Key(url, version);
            if (s_memory.Contains(key)) return true;
            string m = Marker(key);
            if (m == null || !File.Exists(m)) return false;
            s_memory.Add(key);
            return true;
        }
        internal static void Store(string url, int version)
        {
            string key = Key(url, version);
            s_memory.Add(key);
            string m = Marker(key);
            if (m == null) return;
            Directory.CreateDirectory(Path.GetDirectoryName(m));
            File.WriteAllText(m, url + "\n");
        }
    }

    public sealed class AssetBundle : Object
    {
        readonly Dictionary<string, Object> m_assets = new Dictionary<string, Object>();
        internal AssetBundle() { }
        public T LoadAsset<T>(string name) where T : Object
        {
            string key = typeof(T).FullName + ":" + name;
            // Any name yields an object here, made on first request and then reused, unlike Unity,
            // where LoadAsset returns null for an asset the bundle does not hold.
            if (!m_assets.TryGetValue(key, out Object o)) m_assets[key] = o = Resources.Placeholder(typeof(T), name);
            return (T)o;
        }
        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects) foreach (Object o in m_assets.Values) o.m_destroyed = true;
            m_destroyed = true;
        }
    }
}
