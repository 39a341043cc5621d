// Stand-in for UnityEngine.Networking.UnityWebRequest over HttpClient, with the MIDAVEL_SERVER redirect of ".example" hosts.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class DownloadHandler : IDisposable
    {
        internal byte[] m_Data = new byte[0];
        public byte[] data => m_Data;
        public string text => Encoding.UTF8.GetString(m_Data);
        public void Dispose() { }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler { }

    public class UploadHandler : IDisposable
    {
        internal byte[] m_Data;
        public byte[] data => m_Data;
        public string contentType { get; set; } = "application/octet-stream";
        public void Dispose() { }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { m_Data = data; }
    }

    public sealed class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public class UnityWebRequest : IDisposable
    {
        public const string kHttpVerbGET = "GET", kHttpVerbPUT = "PUT", kHttpVerbPOST = "POST";

        static readonly HttpClient s_Client = new HttpClient(new SocketsHttpHandler { UseProxy = false, UseCookies = false })
        { Timeout = Timeout.InfiniteTimeSpan };
        internal static readonly List<UnityWebRequest> s_InFlight = new List<UnityWebRequest>();

        readonly List<KeyValuePair<string, string>> m_Headers = new List<KeyValuePair<string, string>>();
        Dictionary<string, string> m_ResponseHeaders;
        Task<Result> m_Task;
        UnityWebRequestAsyncOperation m_Operation;
        bool m_Done;

        public string url { get; set; }
        public string method { get; set; } = kHttpVerbGET;
        public int timeout { get; set; }                    // seconds; 0 = none
        /// <summary>
        /// Neither flag is read here. The body always goes as a byte array of known length, and
        /// BuildMessage always turns the Expect: 100-continue header off. Unity honours both
        /// settings.
        /// </summary>
        public bool chunkedTransfer { get; set; }
        public bool useHttpContinue { get; set; } = true;
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }

        public bool isDone { get { Poll(); return m_Done; } }
        public bool isNetworkError { get; private set; }
        public bool isHttpError { get; private set; }
        public string error { get; private set; }
        public long responseCode { get; private set; }
        public ulong downloadedBytes { get; private set; }

        public UnityWebRequest() { }
        public UnityWebRequest(string url) { this.url = url; }
        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
        { this.url = url; this.method = method; this.downloadHandler = downloadHandler; this.uploadHandler = uploadHandler; }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null);
        public static UnityWebRequest Put(string uri, byte[] bodyData) => new UnityWebRequest(uri, kHttpVerbPUT, new DownloadHandlerBuffer(), new UploadHandlerRaw(bodyData));
        public static UnityWebRequest Put(string uri, string bodyData) => Put(uri, Encoding.UTF8.GetBytes(bodyData ?? ""));
        // As Unity: the whole string is escaped and sent as a form body.
        public static UnityWebRequest Post(string uri, string postData)
        {
            var up = new UploadHandlerRaw(Encoding.UTF8.GetBytes(WebUtility.UrlEncode(postData ?? ""))) { contentType = "application/x-www-form-urlencoded" };
            return new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), up);
        }

        public void SetRequestHeader(string name, string value)
        {
            m_Headers.RemoveAll(h => string.Equals(h.Key, name, StringComparison.OrdinalIgnoreCase));
            m_Headers.Add(new KeyValuePair<string, string>(name, value));
        }
        public string GetResponseHeader(string name)
        {
            string v = null;
            m_ResponseHeaders?.TryGetValue(name, out v);
            return v;
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (m_Operation != null) throw new InvalidOperationException("UnityWebRequest has already been sent");
            m_Operation = new UnityWebRequestAsyncOperation { webRequest = this };
            m_Task = Send();
            lock (s_InFlight) s_InFlight.Add(this);
            EngineLoop.AddPending(m_Task, timeout > 0 ? timeout + 1 : 0);
            return m_Operation;
        }

        public void Abort()
        {
            if (m_Operation == null || m_Done) return;
            m_AbortSource.Cancel();
        }

        public void Dispose()
        {
            Abort();
            downloadHandler?.Dispose();
        }

        // ---- engine side ----

        // Applies a finished transfer on the main thread: fields set, operation completed.
        internal void Poll()
        {
            if (m_Done || m_Task == null || !m_Task.IsCompleted) return;
            Result r = m_Task.Result;
            m_Done = true;
            lock (s_InFlight) s_InFlight.Remove(this);
            responseCode = r.Code;
            error = r.Error;
            isNetworkError = r.NetworkError;
            isHttpError = !r.NetworkError && r.Code >= 400;
            m_ResponseHeaders = r.Headers;
            downloadedBytes = (ulong)(r.Body?.Length ?? 0);
            if (downloadHandler != null) { downloadHandler.m_Data = r.Body ?? new byte[0]; }
            m_Operation.progress = 1f;
            m_Operation.Complete();
        }

        // Applies every finished request; called by the engine at the start of a frame.
        internal static void PollAll()
        {
            UnityWebRequest[] all;
            lock (s_InFlight) all = s_InFlight.ToArray();
            foreach (var r in all) r.Poll();
        }

        internal static void ResetAll()
        {
            UnityWebRequest[] all;
            lock (s_InFlight) { all = s_InFlight.ToArray(); s_InFlight.Clear(); }
            foreach (var r in all) r.m_AbortSource.Cancel();
        }

        // ---- transfer ----

        sealed class Result
        {
            public long Code; public string Error; public bool NetworkError; public byte[] Body; public Dictionary<string, string> Headers;
        }

        readonly CancellationTokenSource m_AbortSource = new CancellationTokenSource();

        async Task<Result> Send()
        {
            var result = new Result();
            HttpRequestMessage msg;
            try { msg = BuildMessage(); }
            catch (Exception e) { result.NetworkError = true; result.Error = e is UriFormatException ? "Malformed URL" : e.Message; return result; }

            using var cts = CancellationTokenSource.CreateLinkedTokenSource(m_AbortSource.Token);
            if (timeout > 0) cts.CancelAfter(TimeSpan.FromSeconds(timeout));
            try
            {
                using HttpResponseMessage resp = await s_Client.SendAsync(msg, cts.Token).ConfigureAwait(false);
                result.Code = (long)resp.StatusCode;
                result.Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                foreach (var h in resp.Headers) result.Headers[h.Key] = string.Join(", ", h.Value);
                foreach (var h in resp.Content.Headers) result.Headers[h.Key] = string.Join(", ", h.Value);
                result.Body = await resp.Content.ReadAsByteArrayAsync(cts.Token).ConfigureAwait(false);
                if (result.Code >= 400) result.Error = "HTTP/1.1 " + result.Code + " " + resp.ReasonPhrase;
            }
            catch (OperationCanceledException)
            {
                result.Code = 0; result.Body = null; result.NetworkError = true;
                result.Error = m_AbortSource.IsCancellationRequested ? "Request aborted" : "Request timeout";
            }
            catch (Exception e)
            {
                result.Code = 0; result.Body = null; result.NetworkError = true;
                result.Error = Describe(e);
            }
            finally { msg.Dispose(); }
            return result;
        }

        static string Describe(Exception e)
        {
            for (Exception x = e; x != null; x = x.InnerException)
                if (x is SocketException se)
                    return se.SocketErrorCode == SocketError.HostNotFound || se.SocketErrorCode == SocketError.NoData || se.SocketErrorCode == SocketError.TryAgain
                        ? "Cannot resolve destination host" : "Cannot connect to destination host";
            return "Cannot connect to destination host";
        }

        HttpRequestMessage BuildMessage()
        {
            var uri = new Uri(url);
            string host = null;
            string server = Environment.GetEnvironmentVariable("MIDAVEL_SERVER");
            // Unlike Unity, which contacts the named host, a host ending in .example is sent to
            // the MIDAVEL_SERVER base with the original path and query appended. The Host header
            // keeps the original name and any non-default port. For example, a request to
            // api.example on port 8443 with path /v1?q=1 goes to that base plus /v1?q=1 with Host
            // api.example:8443.
            if (!string.IsNullOrEmpty(server) && uri.Host.EndsWith(".example", StringComparison.OrdinalIgnoreCase))
            {
                host = uri.IsDefaultPort ? uri.Host : uri.Host + ":" + uri.Port;
                uri = new Uri(server.TrimEnd('/') + uri.PathAndQuery);
            }
            var msg = new HttpRequestMessage(new HttpMethod(method ?? kHttpVerbGET), uri);
            if (host != null) msg.Headers.Host = host;
            msg.Headers.ExpectContinue = false;
            if (uploadHandler?.m_Data != null)
            {
                msg.Content = new ByteArrayContent(uploadHandler.m_Data);
                msg.Content.Headers.TryAddWithoutValidation("Content-Type", uploadHandler.contentType);
            }
            foreach (var h in m_Headers)
            {
                if (msg.Content != null && h.Key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase))
                {
                    msg.Content.Headers.Remove(h.Key);
                    msg.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                }
                else msg.Headers.TryAddWithoutValidation(h.Key, h.Value);
            }
            return msg;
        }
    }
}
