// Stand-in for the Unity engine (UnityEngine): WWW (real HTTP on a background task), WWWForm, AssetBundle.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    // Fields for an application/x-www-form-urlencoded body.
    public class WWWForm
    {
        readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }

        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString(System.Globalization.CultureInfo.InvariantCulture)); }

        public byte[] data
        {
            get { return Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value)))); }
        }

        public Dictionary<string, string> headers
        {
            get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; }
        }
    }

    // GET, or POST when there is a body. Engine.HostMap redirects hosts; unmapped ".example" hosts fail at once.
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient client = new HttpClient(new HttpClientHandler { UseProxy = false }) { Timeout = TimeSpan.FromSeconds(30) };

        readonly CancellationTokenSource cancel = new CancellationTokenSource();
        volatile bool done;
        byte[] data;
        string failure;
        AssetBundle bundle;

        public WWW(string url) : this(url, (byte[])null, null)
        {
        }

        public WWW(string url, WWWForm form) : this(url, form.data, form.headers)
        {
        }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            string target = Engine.MapUrl(url, out failure);
            if (target == null)
            {
                done = true;
                return;
            }
            var task = Task.Run(() => Fetch(target, postData, headers));
            lock (Engine.downloads) Engine.downloads.Add(task);
        }

        async Task Fetch(string target, byte[] postData, Dictionary<string, string> headers)
        {
            try
            {
                var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, target);
                if (postData != null)
                {
                    request.Content = new ByteArrayContent(postData);
                    string type = "application/x-www-form-urlencoded";
                    if (headers != null && headers.TryGetValue("Content-Type", out var t)) type = t;
                    request.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(type);
                }
                if (headers != null)
                {
                    foreach (var h in headers.Where(h => h.Key != "Content-Type")) request.Headers.TryAddWithoutValidation(h.Key, h.Value);
                }
                using (var response = await client.SendAsync(request, cancel.Token))
                {
                    data = await response.Content.ReadAsByteArrayAsync();
                    if ((int)response.StatusCode >= 400) failure = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                failure = e is OperationCanceledException ? "Request aborted" : e.Message;
            }
            finally
            {
                done = true;
            }
        }

        public override bool keepWaiting { get { return !done; } }

        public bool isDone { get { return done; } }

        /// <summary>
        /// Only 0 or 1 here, while Unity reports fractional download progress as the request runs.
        /// </summary>
        public float progress { get { return done ? 1f : 0f; } }

        public string error { get { return done ? failure : null; } }

        public byte[] bytes { get { return done && data != null ? data : new byte[0]; } }

        public string text { get { return Encoding.UTF8.GetString(bytes); } }

        public AssetBundle assetBundle { get { return bundle ?? (bundle = AssetBundle.LoadFromMemory(bytes)); } }

        public void Dispose() { cancel.Cancel(); }
    }

    public class AssetBundle : Object
    {
        public static AssetBundle LoadFromFile(string path)
        {
            if (!File.Exists(path)) return null;
            // Any existing file gives a bundle without being read; Unity returns null for a file
            // that is not a valid bundle.
            return new AssetBundle { name = Path.GetFileName(path) };
        }

        /// <summary>
        /// Any non-null bytes give an empty bundle; Unity parses them and returns null when they
        /// are not a bundle.
        /// </summary>
        public static AssetBundle LoadFromMemory(byte[] binary) { return binary == null ? null : new AssetBundle(); }

        /// <summary>
        /// Only marks the bundle destroyed and ignores the argument; in Unity, true also unloads
        /// the objects loaded from it.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects) { destroyed = true; }
    }
}
