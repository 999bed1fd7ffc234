using System.Net;
using System.Text;
using Assets.Model.Base.Network.HttpServer.Utils;

namespace Assets.Model.Base.Network.HttpServer
{
    /// <summary>
    /// What one HTTP exchange received: the body, unpacked from gzip when the server packed it, and
    /// its text.
    /// </summary>
    public class HttpResponse
    {
        /// <summary>
        /// The body as text, decoded with the charset the server named, or UTF-8.
        /// </summary>
        public string HttpDataText { get; private set; }

        /// <summary>
        /// Called with the response headers once the body has been read.
        /// </summary>
        protected virtual void ProcessHeaders(WebHeaderCollection headers)
        {
        }

        /// <summary>
        /// Reads the whole body and returns its length in bytes once unpacked.
        /// </summary>
        internal int Init(HttpWebResponse webResponse)
        {
            byte[] data;
            var encoding = StreamUtils.GetEncodingType(webResponse.ContentEncoding);
            using (var stream = StreamUtils.GetStream(webResponse.GetResponseStream(), encoding))
            {
                data = StreamUtils.ReadFromStream(stream);
            }

            var contentType = webResponse.ContentType;
            if (contentType != null)
            {
                var separator = contentType.IndexOf(';');
                if (separator >= 0)
                    contentType = contentType.Substring(0, separator);
                contentType = contentType.Trim();
            }

            HttpDataText = StreamUtils.TryDecodeBytesToString(data, contentType, webResponse.CharacterSet)
                           ?? DecodeUtf8(data);

            ProcessHeaders(webResponse.Headers);
            return data.Length;
        }

        private static string DecodeUtf8(byte[] data)
        {
            var preamble = Encoding.UTF8.GetPreamble();
            var skip = StreamUtils.BytesStartsWith(data, preamble) ? preamble.Length : 0;
            return Encoding.UTF8.GetString(data, skip, data.Length - skip);
        }
    }
}
