// Stand-in for the Unity engine's web requests (UnityEngine.Networking, WWW), doing real HTTP through HttpClient.
// A request runs on a worker thread; its AsyncOperation is done when the answer (or the failure) is in, so a coroutine
// that yields on it goes on in the first frame after that. WWW also reads file:// addresses and local paths.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    /// <summary>
    /// Headers set on a request go onto the HTTP message when it is sent, and any that the message
    /// refuses go onto the body's content instead. Every request and every WWW share one HttpClient
    /// that keeps no cookies and has no time limit of its own. A request's timeout therefore comes
    /// only from its cancellation token, and any cancelled request reports the network error
    /// "Request timeout".
    /// </summary>
    public class UnityWebRequest : IDisposable
    {
        internal static readonly HttpClient client = new HttpClient(new HttpClientHandler { UseCookies = false, Proxy = new DefaultProxyNow() }) { Timeout = Timeout.InfiniteTimeSpan };

        /// <summary>HttpClient.DefaultProxy as it is at each request (a handler's own default is fixed at its first request).</summary>
        sealed class DefaultProxyNow : System.Net.IWebProxy
        {
            public System.Net.ICredentials Credentials { get => HttpClient.DefaultProxy.Credentials; set => HttpClient.DefaultProxy.Credentials = value; }
            public Uri GetProxy(Uri destination) => HttpClient.DefaultProxy.GetProxy(destination);
            public bool IsBypassed(Uri host) => HttpClient.DefaultProxy.IsBypassed(host);
        }

        readonly HttpMethod method;
        readonly HttpContent content;
        readonly List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>();
        volatile bool done;

        public string url { get; set; }
        /// <summary>Seconds; 0 waits for ever.</summary>
        public int timeout { get; set; }
        public DownloadHandler downloadHandler { get; set; } = new DownloadHandler();
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public bool isDone => done;
        public bool isNetworkError { get; private set; }
        public bool isHttpError { get; private set; }

        UnityWebRequest(string url, HttpMethod method, HttpContent content) { this.url = url; this.method = method; this.content = content; }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, HttpMethod.Get, null);

        public static UnityWebRequest Post(string uri, List<IMultipartFormSection> multipartFormSections)
        {
            var form = new MultipartFormDataContent();
            foreach (var section in multipartFormSections)
            {
                var part = new ByteArrayContent(section.sectionData ?? new byte[0]);
                if (section.contentType != null) part.Headers.TryAddWithoutValidation("Content-Type", section.contentType);
                if (section.fileName != null) form.Add(part, section.sectionName ?? "file", section.fileName);
                else form.Add(part, section.sectionName);
            }
            return new UnityWebRequest(uri, HttpMethod.Post, form);
        }

        public void SetRequestHeader(string name, string value) { headers.Add(new KeyValuePair<string, string>(name, value)); }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            Task.Run(Send);
            return new UnityWebRequestAsyncOperation(this);
        }

        async Task Send()
        {
            try
            {
                var message = new HttpRequestMessage(method, url) { Content = content };
                foreach (var h in headers)
                    if (!message.Headers.TryAddWithoutValidation(h.Key, h.Value) && content != null)
                        content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                using var cts = timeout > 0 ? new CancellationTokenSource(TimeSpan.FromSeconds(timeout)) : new CancellationTokenSource();
                using HttpResponseMessage response = await client.SendAsync(message, cts.Token);
                byte[] body = await response.Content.ReadAsByteArrayAsync(cts.Token);
                responseCode = (long)response.StatusCode;
                downloadHandler?.Receive(body);
                if (responseCode >= 400)
                {
                    isHttpError = true;
                    error = "HTTP/1.1 " + responseCode + " " + response.ReasonPhrase;
                }
            }
            catch (OperationCanceledException)
            {
                isNetworkError = true;
                error = "Request timeout";
            }
            catch (Exception e)
            {
                isNetworkError = true;
                error = e is HttpRequestException ? "Cannot connect to destination host" : e.Message;
            }
            done = true;
        }

        public void Dispose() { content?.Dispose(); }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; }
        internal UnityWebRequestAsyncOperation(UnityWebRequest request) { webRequest = request; }
        public override bool isDone => webRequest.isDone;
    }

    public class DownloadHandler
    {
        byte[] received;
        internal void Receive(byte[] body) { received = body; }
        public byte[] data => received;
        public string text => received == null ? "" : Encoding.UTF8.GetString(received);
    }


    public interface IMultipartFormSection
    {
        string sectionName { get; }
        byte[] sectionData { get; }
        string fileName { get; }
        string contentType { get; }
    }

    public class MultipartFormDataSection : IMultipartFormSection
    {
        public MultipartFormDataSection(string name, string data)
        {
            sectionName = name;
            sectionData = Encoding.UTF8.GetBytes(data ?? "");
        }
        public string sectionName { get; }
        public byte[] sectionData { get; }
        public string fileName => null;
        public string contentType => null;
    }

    /// <summary>A file part of a form: the form field is "file", the file name is the one given.</summary>
    public class MultipartFormFileSection : IMultipartFormSection
    {
        public MultipartFormFileSection(string fileName, byte[] data)
        {
            this.fileName = fileName;
            sectionData = data;
        }
        public MultipartFormFileSection(string fileName, string data) : this(fileName, Encoding.UTF8.GetBytes(data ?? "")) { }
        public string sectionName => "file";
        public byte[] sectionData { get; }
        public string fileName { get; }
        public string contentType => "application/octet-stream";
    }
}

namespace UnityEngine
{

    /// <summary>Fetches an address at once on a worker thread: http(s) through HttpClient, file:// and plain paths from disk.</summary>
    public class WWW : CustomYieldInstruction
    {
        volatile bool done;
        byte[] received;
        Texture2D loadedTexture;

        public WWW(string url)
        {
            this.url = url;
            Task.Run(Fetch);
        }

        async Task Fetch()
        {
            try
            {
                if (Uri.TryCreate(url, UriKind.Absolute, out Uri uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
                {
                    using var response = await Networking.UnityWebRequest.client.GetAsync(uri);
                    received = await response.Content.ReadAsByteArrayAsync();
                    if ((int)response.StatusCode >= 400) error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
                else
                {
                    received = File.ReadAllBytes(uri != null && uri.IsFile ? uri.LocalPath : url);
                }
            }
            catch (Exception e)
            {
                error = e is HttpRequestException ? "Cannot connect to destination host" : e.Message;
            }
            done = true;
        }

        public string url { get; }
        public bool isDone => done;
        public override bool keepWaiting => !done;
        public string error { get; private set; }
        public byte[] bytes => done && received != null ? received : new byte[0];
        public string text => Encoding.UTF8.GetString(bytes);

        /// <summary>The PNG received (a blank 2x2 texture if it is none).</summary>
        public Texture2D texture
        {
            get
            {
                if (loadedTexture == null)
                {
                    loadedTexture = new Texture2D(2, 2);
                    loadedTexture.LoadImage(bytes);
                }
                return loadedTexture;
            }
        }

        public static string EscapeURL(string s) => System.Net.WebUtility.UrlEncode(s);
    }
}
