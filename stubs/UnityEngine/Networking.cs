// Stand-in for the Unity engine: UnityWebRequest routed to in-process servers by host.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine.Networking
{
    /// <summary>What an in-process server is handed: one request as the client sent it.</summary>
    public sealed class WebRequestData
    {
        public string Method { get; internal set; }
        public string Url { get; internal set; }
        public string Host { get; internal set; }

        /// <summary>The unescaped path, starting with "/" (for example "/game/user/join").</summary>
        public string Path { get; internal set; }

        /// <summary>The query string without its "?" (empty when there is none).</summary>
        public string Query { get; internal set; }

        /// <summary>The query string's fields, unescaped.</summary>
        public Dictionary<string, string> QueryFields { get; internal set; }

        /// <summary>The posted form fields in the order the client added them (empty for a GET).</summary>
        public Dictionary<string, string> Form { get; internal set; }

        /// <summary>The frame (Time.frameCount) the request was sent in.</summary>
        public int Frame { get; internal set; }

        /// <summary>A form field, or null when the client did not send it.</summary>
        public string Field(string name)
        {
            string value;
            return Form != null && Form.TryGetValue(name, out value) ? value : null;
        }

        public override string ToString()
        {
            return Method + " " + Url;
        }
    }

    /// <summary>What an in-process server answers: a status code and the body's bytes.</summary>
    public sealed class WebResponseData
    {
        public long StatusCode = 200;
        public byte[] Body = new byte[0];

        /// <summary>The body as UTF-8 text.</summary>
        public string Text
        {
            get { return Body == null ? string.Empty : Encoding.UTF8.GetString(Body); }
            set { Body = Encoding.UTF8.GetBytes(value ?? string.Empty); }
        }

        public static WebResponseData FromText(string text, long statusCode = 200)
        {
            return new WebResponseData { StatusCode = statusCode, Text = text };
        }

        public static WebResponseData FromBytes(byte[] body, long statusCode = 200)
        {
            return new WebResponseData { StatusCode = statusCode, Body = body ?? new byte[0] };
        }

        public static WebResponseData NotFound(string text = "Not Found")
        {
            return FromText(text, 404);
        }
    }

    /// <summary>
    /// Host-facing: the in-process servers, one handler per host name (case-insensitive). A request
    /// to a host with no handler, or sent while Application.internetReachability is NotReachable,
    /// fails as a network error, as on a phone without a connection.
    /// </summary>
    public static class WebServers
    {
        private static readonly Dictionary<string, Func<WebRequestData, WebResponseData>> handlers =
            new Dictionary<string, Func<WebRequestData, WebResponseData>>(StringComparer.OrdinalIgnoreCase);

        /// <summary>How many requests History keeps (the newest).</summary>
        public const int HistoryLimit = 500;

        /// <summary>The latest requests sent (delivered or not), oldest first. Lock on it to read it.</summary>
        public static readonly List<WebRequestData> History = new List<WebRequestData>();

        public static void Register(string host, Func<WebRequestData, WebResponseData> handler)
        {
            if (string.IsNullOrEmpty(host))
            {
                throw new ArgumentException("host is empty", nameof(host));
            }
            lock (handlers)
            {
                if (handler == null)
                {
                    handlers.Remove(host);
                }
                else
                {
                    handlers[host] = handler;
                }
            }
        }

        public static void Unregister(string host)
        {
            Register(host, null);
        }

        public static bool IsRegistered(string host)
        {
            lock (handlers)
            {
                return host != null && handlers.ContainsKey(host);
            }
        }

        /// <summary>Removes every handler and forgets the history.</summary>
        public static void Clear()
        {
            lock (handlers)
            {
                handlers.Clear();
            }
            lock (History)
            {
                History.Clear();
            }
        }

        /// <summary>Null means the request never reached a server (a network error).</summary>
        internal static WebResponseData Deliver(WebRequestData request)
        {
            lock (History)
            {
                History.Add(request);
                if (History.Count > HistoryLimit)
                {
                    History.RemoveRange(0, History.Count - HistoryLimit);
                }
            }
            if (Application.internetReachability == NetworkReachability.NotReachable || request.Host == null)
            {
                return null;
            }
            Func<WebRequestData, WebResponseData> handler;
            lock (handlers)
            {
                if (!handlers.TryGetValue(request.Host, out handler))
                {
                    return null;
                }
            }
            try
            {
                return handler(request) ?? WebResponseData.NotFound();
            }
            catch (Exception e)
            {
                Debug.LogError("Server for " + request.Host + " failed on " + request + ": " + e);
                return WebResponseData.FromText(e.Message, 500);
            }
        }
    }

    public class DownloadHandler : IDisposable
    {
        private static readonly byte[] nothing = new byte[0];
        private byte[] received = nothing;
        internal UnityWebRequest owner;

        /// <summary>The body, once the request is done (empty before, and after a network error).</summary>
        public byte[] data { get { return isDone ? received : nothing; } }
        public string text { get { return Encoding.UTF8.GetString(data); } }
        public bool isDone { get { return owner != null && owner.isDone; } }

        internal void Receive(UnityWebRequest request, byte[] bytes)
        {
            owner = request;
            received = bytes ?? nothing;
        }

        public virtual void Dispose()
        {
        }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
    }

    /// <summary>Makes the AssetBundle from the served bytes (a zip of assets, see AssetBundle).</summary>
    public sealed class DownloadHandlerAssetBundle : DownloadHandler
    {
        private readonly string bundleName;
        private AssetBundle bundle;
        private bool made;

        public DownloadHandlerAssetBundle(string url, uint crc)
        {
            bundleName = BundleNameOf(url);
        }

        public AssetBundle assetBundle
        {
            get
            {
                if (!made && isDone && !owner.isNetworkError && !owner.isHttpError)
                {
                    made = true;
                    bundle = AssetBundle.FromBytes(data, bundleName);
                }
                return bundle;
            }
        }

        /// <summary>The bundle of a finished request; null when it failed or was not an asset-bundle request.</summary>
        public static AssetBundle GetContent(UnityWebRequest www)
        {
            if (www == null)
            {
                throw new ArgumentNullException(nameof(www));
            }
            DownloadHandlerAssetBundle handler = www.downloadHandler as DownloadHandlerAssetBundle;
            if (handler == null)
            {
                throw new InvalidOperationException("GetContent needs a request made by UnityWebRequestAssetBundle.GetAssetBundle.");
            }
            if (!www.isDone || www.isNetworkError || www.isHttpError)
            {
                return null;
            }
            return handler.assetBundle;
        }

        private static string BundleNameOf(string url)
        {
            string path = url ?? string.Empty;
            int query = path.IndexOfAny(new[] { '?', '#' });
            if (query >= 0)
            {
                path = path.Substring(0, query);
            }
            return path.Substring(path.LastIndexOf('/') + 1);
        }
    }

    public sealed class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation(UnityWebRequest request)
        {
            webRequest = request;
        }

        public UnityWebRequest webRequest { get; private set; }

        public override bool isDone { get { return webRequest.isDone; } }

        public override float progress { get { return webRequest.isDone ? 1f : 0f; } }

        internal void Complete()
        {
            RaiseCompleted();
        }
    }

    /// <summary>
    /// A request to an in-process server (WebServers). The server answers when it is sent; the
    /// request is done on a later frame than the one it was sent in, and only then shows its result.
    /// </summary>
    public class UnityWebRequest : IDisposable
    {
        public const string kHttpVerbGET = "GET";
        public const string kHttpVerbPOST = "POST";

        private const string NetworkErrorText = "Cannot resolve destination host";

        private readonly Dictionary<string, string> form;
        private DownloadHandler handler;
        private UnityWebRequestAsyncOperation operation;
        private WebResponseData response;
        private bool sent;
        private int sentFrame;

        public UnityWebRequest(string url, string method)
            : this(url, method, new DownloadHandlerBuffer(), null)
        {
        }

        private UnityWebRequest(string url, string method, DownloadHandler handler, Dictionary<string, string> form)
        {
            this.url = url;
            this.method = method;
            this.handler = handler;
            this.form = form ?? new Dictionary<string, string>();
        }

        public string url { get; set; }
        public string method { get; set; }

        /// <summary>Seconds; kept only (the in-process servers answer at once).</summary>
        public int timeout { get; set; }

        public DownloadHandler downloadHandler
        {
            get { return handler; }
            set { handler = value; }
        }

        public bool isDone
        {
            get { return sent && Time.frameCount != sentFrame; }
        }

        public bool isNetworkError { get { return isDone && response == null; } }

        public bool isHttpError { get { return isDone && response != null && response.StatusCode >= 400; } }

        /// <summary>-1 before the answer, 0 after a network error, else the server's status code.</summary>
        public long responseCode
        {
            get
            {
                if (!isDone)
                {
                    return -1;
                }
                return response == null ? 0 : response.StatusCode;
            }
        }

        public string error
        {
            get
            {
                if (isNetworkError)
                {
                    return NetworkErrorText;
                }
                if (isHttpError)
                {
                    return "HTTP/1.1 " + response.StatusCode + ReasonPhrase(response.StatusCode);
                }
                return null;
            }
        }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri, kHttpVerbGET);
        }

        /// <summary>Form fields, as Unity's WWWForm sends them (a null value is sent as empty).</summary>
        public static UnityWebRequest Post(string uri, Dictionary<string, string> formFields)
        {
            Dictionary<string, string> copy = new Dictionary<string, string>();
            if (formFields != null)
            {
                foreach (KeyValuePair<string, string> field in formFields)
                {
                    copy[field.Key] = field.Value ?? string.Empty;
                }
            }
            return new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), copy);
        }

        internal static UnityWebRequest ForAssetBundle(string uri, uint crc)
        {
            return new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerAssetBundle(uri, crc), null);
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (sent)
            {
                throw new InvalidOperationException("UnityWebRequest has already been sent; its field cannot be changed");
            }
            sent = true;
            sentFrame = Time.frameCount;
            operation = new UnityWebRequestAsyncOperation(this);

            WebRequestData request = Describe();
            response = WebServers.Deliver(request);
            if (handler != null)
            {
                handler.Receive(this, response == null ? null : response.Body);
            }
            Engine.FrameStarting += OnFrame;
            return operation;
        }

        private void OnFrame()
        {
            if (!isDone)
            {
                return;
            }
            Engine.FrameStarting -= OnFrame;
            operation.Complete();
        }

        public void Dispose()
        {
            if (handler != null)
            {
                handler.Dispose();
            }
        }

        private WebRequestData Describe()
        {
            WebRequestData data = new WebRequestData
            {
                Method = method,
                Url = url,
                Path = string.Empty,
                Query = string.Empty,
                QueryFields = new Dictionary<string, string>(),
                Form = new Dictionary<string, string>(form),
                Frame = sentFrame
            };
            Uri uri;
            if (url != null && Uri.TryCreate(url, UriKind.Absolute, out uri) && !string.IsNullOrEmpty(uri.Host))
            {
                data.Host = uri.Host;
                data.Path = Uri.UnescapeDataString(uri.AbsolutePath);
                data.Query = uri.Query.TrimStart('?');
                foreach (string pair in data.Query.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    int eq = pair.IndexOf('=');
                    string key = Uri.UnescapeDataString((eq < 0 ? pair : pair.Substring(0, eq)).Replace('+', ' '));
                    string value = eq < 0 ? string.Empty : Uri.UnescapeDataString(pair.Substring(eq + 1).Replace('+', ' '));
                    data.QueryFields[key] = value;
                }
            }
            return data;
        }

        private static string ReasonPhrase(long code)
        {
            switch (code)
            {
                case 400: return " Bad Request";
                case 401: return " Unauthorized";
                case 403: return " Forbidden";
                case 404: return " Not Found";
                case 405: return " Method Not Allowed";
                case 409: return " Conflict";
                case 500: return " Internal Server Error";
                case 503: return " Service Unavailable";
                default: return string.Empty;
            }
        }
    }

    public static class UnityWebRequestAssetBundle
    {
        public static UnityWebRequest GetAssetBundle(string uri)
        {
            return UnityWebRequest.ForAssetBundle(uri, 0);
        }
    }
}
