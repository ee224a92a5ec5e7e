// Stand-in for UnityEngine.Networking: UnityWebRequest does real HTTP (HttpClient) or reads file://
// URLs; the answer is handed to the game on the next frame, on the frame loop.
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class AsyncOperation
    {
        public event Action<AsyncOperation> completed;
        internal void Complete() { completed?.Invoke(this); }
    }
}

namespace UnityEngine.Networking
{
    public enum AudioType { UNKNOWN }

    public class DownloadHandler
    {
        public byte[] data { get; internal set; }
    }

    public class DownloadHandlerAudioClip : DownloadHandler
    {
        internal string url;
        public static AudioClip GetContent(UnityWebRequest www)
        {
            // The clip is read from the local file at the request URL's path, not decoded from the
            // downloaded bytes, so an http URL is treated as a local path. Unity decodes the data
            // it downloaded.
            return www.downloadHandler is DownloadHandlerAudioClip d && d.data != null ? AudioClip.FromFile(new Uri(d.url).AbsolutePath) : null;
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation { }

    public class UnityWebRequest
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        public enum Result { Success, ConnectionError, ProtocolError }
        readonly string url, method;
        public DownloadHandler downloadHandler { get; internal set; } = new DownloadHandler();
        public string error { get; private set; }
        public Result result { get; private set; }

        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
        public static UnityWebRequest Get(string uri) { return new UnityWebRequest(uri, "GET"); }

        /// <summary>Sends the request now; its answer is handed over on the next frame.</summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var op = new UnityWebRequestAsyncOperation();
            Task<(long, byte[], string)> task = Fetch();
            EngineHost.WhenDone(task, () =>
            {
                (long code, byte[] body, string err) = task.IsFaulted ? (0L, null, task.Exception.InnerException.Message) : task.Result;
                // On an HTTP error the response body is dropped and data is null. Unity keeps the
                // error body in the download handler.
                error = err; downloadHandler.data = err == null ? body : null;
                result = err == null ? Result.Success : code >= 400 ? Result.ProtocolError : Result.ConnectionError;
                op.Complete();
            });
            return op;
        }

        async Task<(long, byte[], string)> Fetch()
        {
            var uri = new Uri(url);
            if (uri.IsFile)
                return File.Exists(uri.LocalPath) ? (200L, await File.ReadAllBytesAsync(uri.LocalPath), (string)null) : (404L, null, "Cannot open file " + uri.LocalPath);
            using (var message = new HttpRequestMessage(new HttpMethod(method), uri))
            using (HttpResponseMessage response = await client.SendAsync(message))
            {
                byte[] body = await response.Content.ReadAsByteArrayAsync();
                long code = (long)response.StatusCode;
                return (code, body, code >= 400 ? "HTTP/1.1 " + code + " " + response.ReasonPhrase : null);
            }
        }
    }

    public static class UnityWebRequestMultimedia
    {
        public static UnityWebRequest GetAudioClip(string uri, AudioType audioType)
        {
            return new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerAudioClip { url = uri } };
        }
    }
}
