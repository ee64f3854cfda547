// Stands in for Unity's UnityWebRequest: real HTTP GET through HttpClient, finished at latest in the frame after it was sent.
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public byte[] data { get; internal set; }
        public string text => data == null ? null : System.Text.Encoding.UTF8.GetString(data);
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation(UnityWebRequest request) { webRequest = request; }
        public UnityWebRequest webRequest { get; }
        internal override bool Poll() => webRequest.Poll();
    }

    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError }

        /// <summary>
        /// Every request here times out after 30 seconds, and Poll then reports "Request timeout"
        /// as a connection error, whereas Unity's timeout defaults to 0, which means no timeout.
        /// </summary>
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        Task<(long code, string reason, byte[] body)> task;
        int sentFrame;

        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandler() };

        public string url { get; set; }
        public string method { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public Result result { get; private set; } = Result.InProgress;
        public string error { get; private set; }
        public bool isDone => result != Result.InProgress;

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (task != null) throw new InvalidOperationException("UnityWebRequest has already been sent; its method cannot be changed");
            sentFrame = Time.frameCount;
            task = Task.Run(async () =>
            {
                using var message = new HttpRequestMessage(new HttpMethod(method), url);
                using HttpResponseMessage response = await client.SendAsync(message);
                return ((long)response.StatusCode, response.ReasonPhrase, await response.Content.ReadAsByteArrayAsync());
            });
            return new UnityWebRequestAsyncOperation(this);
        }

        /// <summary>Takes the response once it is in; from the frame after sending, waits for it.</summary>
        internal bool Poll()
        {
            if (isDone) return true;
            if (task == null) return false;
            if (!task.IsCompleted && Time.frameCount <= sentFrame) return false;
            try
            {
                var (code, reason, body) = task.GetAwaiter().GetResult();
                if (downloadHandler != null) downloadHandler.data = body;
                if (code >= 400) { error = "HTTP/1.1 " + code + " " + reason; result = Result.ProtocolError; }
                else result = Result.Success;
            }
            catch (Exception e)
            {
                error = e is TaskCanceledException ? "Request timeout" : e.InnerException?.Message ?? e.Message;
                result = Result.ConnectionError;
            }
            return true;
        }

        /// <summary>
        /// Does nothing in this stub, whereas Unity's Dispose cleans up the resources the request
        /// holds.
        /// </summary>
        public void Dispose() { }
    }
}
