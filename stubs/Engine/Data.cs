// Stand-in for Unity's data services: PlayerPrefs (a text file in EngineHost.DataFolder), Resources (files under
// EngineHost.ResourcesFolder, blank prefabs and sprites) and WWW (a real HTTP request with HttpClient).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    // One "key<TAB>type<TAB>value" line per key (type int, float or string; \ \t \n \r escaped).
    public static class PlayerPrefs
    {
        static Dictionary<string, (string type, string value)> prefs;
        static string FilePath => Path.Combine(EngineHost.DataFolder, "playerprefs.txt");

        static Dictionary<string, (string type, string value)> Prefs
        {
            get
            {
                if (prefs is null)
                {
                    prefs = new Dictionary<string, (string, string)>();
                    if (File.Exists(FilePath))
                    {
                        foreach (string[] p in File.ReadAllLines(FilePath).Select(l => l.Split('\t')).Where(p => p.Length == 3))
                        {
                            prefs[Unescape(p[0])] = (p[1], Unescape(p[2]));
                        }
                    }
                }
                return prefs;
            }
        }

        internal static void Unload() => prefs = null;
        static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
        static string Unescape(string s) => System.Text.RegularExpressions.Regex.Replace(s, @"\\(.)",
            m => m.Groups[1].Value switch { "t" => "\t", "n" => "\n", "r" => "\r", var c => c });

        static void Set(string key, string type, string value)
        {
            Prefs[key] = (type, value);
            // Every set rewrites the whole file at once. Unity keeps changes in memory and writes
            // them only on Save or when the application quits.
            Save();
        }
        static bool TryGet(string key, string type, out string value)
        {
            bool found = Prefs.TryGetValue(key, out var entry) && entry.type == type;
            value = entry.value;
            return found;
        }

        public static void Save()
        {
            Directory.CreateDirectory(EngineHost.DataFolder);
            File.WriteAllLines(FilePath, Prefs.Select(p => Escape(p.Key) + "\t" + p.Value.type + "\t" + Escape(p.Value.value)));
        }
        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) => TryGet(key, "int", out string v) ? int.Parse(v, CultureInfo.InvariantCulture) : defaultValue;
        public static float GetFloat(string key) => GetFloat(key, 0f);
        public static float GetFloat(string key, float defaultValue) => TryGet(key, "float", out string v) ? float.Parse(v, CultureInfo.InvariantCulture) : defaultValue;
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) => TryGet(key, "string", out string v) ? v : defaultValue;
        public static void SetInt(string key, int value) => Set(key, "int", value.ToString(CultureInfo.InvariantCulture));
        public static void SetString(string key, string value) => Set(key, "string", value ?? "");
        public static void DeleteAll()
        {
            Prefs.Clear();
            Save();
        }
    }

    public static class Resources
    {
        static readonly string[] textExtensions = { "", ".xml", ".txt", ".json", ".csv", ".bytes" };
        static readonly Dictionary<(string, Type), Object> assets = new Dictionary<(string, Type), Object>();

        internal static void Clear() => assets.Clear();

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path, Type systemTypeInstance)
        {
            string file = textExtensions.Select(e => Path.Combine(EngineHost.ResourcesFolder, path + e)).FirstOrDefault(File.Exists);
            string last = path.Split('/').Last();
            Type type = systemTypeInstance;
            if (type == typeof(Object))
            {
                // When only Object is asked for, the kind of asset comes from the path: an
                // existing text file gives a TextAsset, a path starting with "Sprite" gives a
                // blank Sprite, and anything else gives a blank prefab. Unity instead returns
                // whatever asset is stored at that path.
                bool sprite = path.StartsWith("Sprite", StringComparison.OrdinalIgnoreCase);
                type = file is not null ? typeof(TextAsset) : sprite ? typeof(Sprite) : typeof(GameObject);
            }
            if (file is null && (type == typeof(Sprite) || type == typeof(Texture2D)) && path.StartsWith("Moregames/", StringComparison.OrdinalIgnoreCase))
            {
                // The house-ad images are optional bundles (ADmanager downloads the others); the game ships none.
                return null;
            }
            if (type == typeof(TextAsset))
            {
                return file is null ? null : new TextAsset { name = last, m_bytes = File.ReadAllBytes(file) };
            }
            bool prefab = type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type);
            if (!assets.TryGetValue((path, prefab ? typeof(GameObject) : type), out Object asset))
            {
                // A path with no file behind it still gives a blank prefab or asset, which is
                // cached so later loads share it. Unity returns null for a resource that doesn't
                // exist.
                asset = prefab ? new GameObject(last, null, true, true) : Blanks.NewAsset(type, last);
                assets[(path, prefab ? typeof(GameObject) : type)] = asset;
                if (prefab)
                {
                    EngineHost.PrefabContent?.Invoke(path, (GameObject)asset);
                }
            }
            return prefab && type != typeof(GameObject) ? ((GameObject)asset).GetComponent(type) : asset;
        }
    }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient http = new HttpClient(new SocketsHttpHandler { UseProxy = false }) { Timeout = Timeout.InfiniteTimeSpan };
        readonly CancellationTokenSource cancel = new CancellationTokenSource();
        volatile bool done, started;
        volatile string failure;
        byte[] body = Array.Empty<byte>();

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            HttpRequestMessage request;
            try
            {
                request = new HttpRequestMessage(postData is null ? HttpMethod.Get : HttpMethod.Post, url);
            }
            catch (Exception e)
            {
                failure = e.Message;
                done = true;
                return;
            }
            if (postData is not null)
            {
                request.Content = new ByteArrayContent(postData);
                if (headers is null || !headers.Keys.Any(k => k.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)))
                {
                    request.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
                }
            }
            foreach (KeyValuePair<string, string> h in headers ?? new Dictionary<string, string>())
            {
                if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value))
                {
                    request.Content?.Headers.TryAddWithoutValidation(h.Key, h.Value);
                }
            }
            Task.Run(() => Send(request));
        }

        async Task Send(HttpRequestMessage request)
        {
            try
            {
                using HttpResponseMessage response = await http.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cancel.Token);
                started = true;
                body = await response.Content.ReadAsByteArrayAsync(cancel.Token);
                if (!response.IsSuccessStatusCode)
                {
                    failure = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                failure = e is OperationCanceledException ? "Request aborted" : e.InnerException?.Message ?? e.Message;
            }
            finally
            {
                request.Dispose();
                done = true;
            }
        }

        public bool isDone => done;
        /// <summary>
        /// Progress jumps from 0 to 1 once the response headers arrive or the request ends. Unity's
        /// WWW reports the fraction downloaded so far.
        /// </summary>
        public float progress => done || started ? 1f : 0f;
        public string error => done ? failure : null;
        public byte[] bytes => done ? body : Array.Empty<byte>();
        public string text => new UTF8Encoding(false).GetString(bytes).TrimStart('\uFEFF');
        public Texture2D texture
        {
            get
            {
                var tex = new Texture2D(8, 8);
                tex.LoadImage(bytes);
                return tex;
            }
        }
        public override bool keepWaiting => !done;

        public void Dispose()
        {
            if (!done)
            {
                cancel.Cancel();
            }
        }
    }
}
