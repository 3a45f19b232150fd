// Stands in for UnityEngine.Networking (UnityWebRequest and its download handlers). http(s) URLs
// are fetched with .NET's HttpClient; file:// URLs and plain paths are read from disk. The
// request finishes on the engine's frame loop: SendWebRequest returns an AsyncOperation that a
// coroutine can wait for, and result/error/responseCode/downloadHandler are set when it is done.
using System;
using System.IO;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class DownloadHandler : IDisposable
    {
        byte[] m_Data;
        public bool isDone { get; private set; }
        public byte[] data => GetData();
        public string text => GetText();
        protected virtual byte[] GetData() => m_Data;
        protected virtual string GetText() { var d = GetData(); return d == null ? null : Encoding.UTF8.GetString(d); }
        protected virtual void ReceiveContentLengthHeader(ulong contentLength) { }
        protected virtual bool ReceiveData(byte[] data, int dataLength) => true;
        protected virtual void CompleteContent() { }
        /// <summary>Hands the whole body over, as Unity does chunk by chunk.</summary>
        internal virtual void Deliver(byte[] body, string url)
        {
            m_Data = body;
            ReceiveContentLengthHeader((ulong)body.Length);
            if (body.Length > 0) ReceiveData(body, body.Length);
            CompleteContent();
            isDone = true;
        }
        public virtual void Dispose() { }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler { }

    /// <summary>Base for handlers that take the body through ReceiveData themselves.</summary>
    public class DownloadHandlerScript : DownloadHandler
    {
        public DownloadHandlerScript() { }
        /// <summary>
        /// The preallocated buffer is ignored in this stub, while Unity passes that buffer to
        /// ReceiveData as data arrives. Here ReceiveData gets the whole body in one call.
        /// </summary>
        public DownloadHandlerScript(byte[] preallocatedBuffer) { }
    }

    public sealed class DownloadHandlerAssetBundle : DownloadHandler
    {
        /// <summary>
        /// The crc argument is ignored here. Unity checks the bundle's CRC when crc is nonzero and
        /// fails the request on a mismatch.
        /// </summary>
        public DownloadHandlerAssetBundle(string url, uint crc) { }
        public AssetBundle assetBundle { get; private set; }
        internal override void Deliver(byte[] body, string url)
        {
            base.Deliver(body, url);
            assetBundle = AssetBundle.LoadFromMemory(body);
        }
        public static AssetBundle GetContent(UnityWebRequest www) => (www.downloadHandler as DownloadHandlerAssetBundle)?.assetBundle;
    }

    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        public Texture2D texture { get; private set; }
        internal override void Deliver(byte[] body, string url)
        {
            base.Deliver(body, url);
            texture = new Texture2D(2, 2) { name = Path.GetFileNameWithoutExtension(url) };
            texture.LoadImage(body);
        }
        public static Texture2D GetContent(UnityWebRequest www) => (www.downloadHandler as DownloadHandlerTexture)?.texture;
    }

    public sealed class DownloadHandlerAudioClip : DownloadHandler
    {
        public DownloadHandlerAudioClip(string url, AudioType audioType) { }
        public AudioClip audioClip { get; private set; }
        internal override void Deliver(byte[] body, string url)
        {
            base.Deliver(body, url);
            // The body is not decoded: the clip is one silent sample on one channel at 44100 Hz,
            // named after the URL's file name. Unity decodes the downloaded audio of the given
            // type instead.
            audioClip = AudioClip.Create(Path.GetFileNameWithoutExtension(url), 1, 1, 44100, false);
        }
        public static AudioClip GetContent(UnityWebRequest www) => (www.downloadHandler as DownloadHandlerAudioClip)?.audioClip;
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }
        public const string kHttpVerbGET = "GET";

        static readonly HttpClient s_Client = new HttpClient { Timeout = System.Threading.Timeout.InfiniteTimeSpan };
        static readonly List<(UnityWebRequest req, Task<(byte[] body, long code, string error)> task)> s_Pending = new List<(UnityWebRequest, Task<(byte[], long, string)>)>();
        static bool s_Hooked;

        UnityWebRequestAsyncOperation m_Op;

        public UnityWebRequest() { }
        public UnityWebRequest(string url) { this.url = url; }
        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }

        public string url { get; set; }
        public string method { get; set; } = kHttpVerbGET;
        public int timeout { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public Result result { get; private set; } = Result.InProgress;
        public string error { get; private set; }
        public long responseCode { get; private set; }
        public bool isDone => m_Op != null && m_Op.isDone;
        public bool isNetworkError => result == Result.ConnectionError;
        public bool isHttpError => result == Result.ProtocolError;

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, kHttpVerbGET) { downloadHandler = new DownloadHandlerBuffer() };

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (m_Op != null) return m_Op;
            m_Op = new UnityWebRequestAsyncOperation { webRequest = this };
            if (url != null && (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase)))
            {
                if (!s_Hooked) { s_Hooked = true; EngineLoop.BeforeUpdate += Poll; }
                s_Pending.Add((this, Fetch(url, method, timeout)));
            }
            else
            {
                var r = ReadFile(url);
                m_Op.FinishNextFrame(() => Finish(r.body, r.code, r.error));
            }
            return m_Op;
        }

        static (byte[] body, long code, string error) ReadFile(string url)
        {
            try
            {
                string path = url.StartsWith("file:", StringComparison.OrdinalIgnoreCase) ? new Uri(url).LocalPath : url;
                return (File.ReadAllBytes(path), 0, null);
            }
            catch (Exception) { return (null, 0, "Cannot connect to destination host"); }
        }

        static async Task<(byte[] body, long code, string error)> Fetch(string url, string method, int timeout)
        {
            using var cts = new System.Threading.CancellationTokenSource();
            if (timeout > 0) cts.CancelAfter(TimeSpan.FromSeconds(timeout));
            try
            {
                using var msg = new HttpRequestMessage(new HttpMethod(method ?? kHttpVerbGET), url);
                using var resp = await s_Client.SendAsync(msg, cts.Token).ConfigureAwait(false);
                var body = await resp.Content.ReadAsByteArrayAsync(cts.Token).ConfigureAwait(false);
                long code = (long)resp.StatusCode;
                return (body, code, resp.IsSuccessStatusCode ? null : $"HTTP/1.1 {code} {resp.ReasonPhrase}");
            }
            catch (OperationCanceledException) { return (null, 0, "Request timeout"); }
            catch (Exception) { return (null, 0, "Cannot connect to destination host"); }
        }

        static void Poll()
        {
            foreach (var p in s_Pending.ToArray())
            {
                if (!p.task.IsCompleted) continue;
                s_Pending.Remove(p);
                var r = p.task.Result;
                p.req.Finish(r.body, r.code, r.error);
                p.req.m_Op.Finish();
            }
        }

        void Finish(byte[] body, long code, string err)
        {
            responseCode = code;
            error = err;
            result = body == null ? Result.ConnectionError : err != null ? Result.ProtocolError : Result.Success;
            if (body != null) downloadHandler?.Deliver(body, url);
        }

        public void Dispose() => downloadHandler?.Dispose();
    }

    public static class UnityWebRequestAssetBundle
    {
        public static UnityWebRequest GetAssetBundle(string uri, uint crc = 0)
            => new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET) { downloadHandler = new DownloadHandlerAssetBundle(uri, crc) };
    }

    public static class UnityWebRequestTexture
    {
        /// <summary>
        /// The nonReadable argument is ignored here. When it is true, Unity makes the texture's
        /// pixel data unreadable from script.
        /// </summary>
        public static UnityWebRequest GetTexture(string uri, bool nonReadable = false)
            => new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET) { downloadHandler = new DownloadHandlerTexture() };
    }

    public static class UnityWebRequestMultimedia
    {
        public static UnityWebRequest GetAudioClip(string uri, AudioType audioType)
            => new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET) { downloadHandler = new DownloadHandlerAudioClip(uri, audioType) };
    }
}
