// Stand-in for the Zlib library's GZipStream (namespace Zlib): hands on to System.IO.Compression.
using System.IO;
using System.Text;

namespace Zlib
{
    public class GZipStream : System.IO.Compression.GZipStream
    {
        public GZipStream(Stream stream, CompressionMode mode)
            : base(stream, mode == CompressionMode.Compress
                ? System.IO.Compression.CompressionMode.Compress
                : System.IO.Compression.CompressionMode.Decompress)
        {
        }

        /// <summary>
        /// The text as UTF-8, gzip-compressed.
        /// </summary>
        public static byte[] CompressString(string text)
        {
            var bytes = Encoding.UTF8.GetBytes(text);
            using (var output = new MemoryStream())
            {
                using (var gzip = new GZipStream(output, CompressionMode.Compress))
                {
                    gzip.Write(bytes, 0, bytes.Length);
                }
                return output.ToArray();
            }
        }
    }
}
