using System.Collections.Generic;
using System.Net;
using System.Text;

namespace Assets.Model.Base.Network.HttpServer
{
    /// <summary>
    /// What one HTTP exchange sends: address, method, headers and body. The web request is built
    /// anew for every send, so a retried command sends the same data again.
    /// </summary>
    public class HttpRequest
    {
        private readonly Dictionary<string, string> _httpHeaders = new Dictionary<string, string>();

        public string Url { get; protected set; }

        public string HttpMethod { get; protected set; }

        /// <summary>
        /// Name used in logs and by the command notifiers.
        /// </summary>
        public string Tag { get; protected set; }

        public string UserAgent { get; protected set; }

        public string Accept { get; protected set; }

        public string ContentType { get; protected set; }

        /// <summary>
        /// Extra headers; they are kept across sends.
        /// </summary>
        public Dictionary<string, string> HttpHeaders
        {
            get { return _httpHeaders; }
        }

        /// <summary>
        /// UTF-8 bytes of the body, or null when nothing is sent.
        /// </summary>
        public byte[] HttpBody { get; private set; }

        public void SetHttpBody(string body)
        {
            HttpBody = body == null ? null : Encoding.UTF8.GetBytes(body);
        }

        /// <summary>
        /// Runs before every send, on the sending thread; subclasses fill in headers and body here.
        /// </summary>
        protected virtual void OnPreBuildWebRequest()
        {
        }

        internal HttpWebRequest BuildWebRequest()
        {
            OnPreBuildWebRequest();

#pragma warning disable SYSLIB0014
            var webRequest = (HttpWebRequest) WebRequest.Create(Url);
#pragma warning restore SYSLIB0014
            webRequest.Method = HttpMethod ?? "GET";

            if (UserAgent != null)
                webRequest.UserAgent = UserAgent;
            if (Accept != null)
                webRequest.Accept = Accept;
            if (ContentType != null)
                webRequest.ContentType = ContentType;

            foreach (var header in _httpHeaders)
                webRequest.Headers[header.Key] = header.Value;

            return webRequest;
        }
    }
}
