/*
 * Helpers for HTTP bodies. GetEncodingType maps a Content-Encoding value to an enum, GetStream
 * wraps a stream in a gzip decompressor when needed, and ReadFromStream drains the result into a
 * byte array. TryDecodeBytesToString turns those bytes into text for HTML or JSON, using
 * EncodingsProvider for the charset and dropping a leading preamble. EncodeToBytes produces an
 * outgoing body, either gzip-compressed or UTF-8. The file helpers read a whole file, or overwrite
 * an existing one.
 */
using System;
using System.IO;
using System.Text;
using Zlib;

namespace Assets.Model.Base.Network.HttpServer.Utils
{
    public static class StreamUtils
    {
        public const string GZipEncodingType = "gzip";
        public const string JsonEncodingType = "application/json";

        public static StreamEncodingType GetEncodingType(string contentEncoding)
        {
            // A null or empty header means the body is plain.
            if (string.IsNullOrEmpty(contentEncoding))
            {
                return StreamEncodingType.NoEncoding;
            }

            if (contentEncoding == GZipEncodingType)
                return StreamEncodingType.GZip;

            // The match is exact and case-sensitive, so "GZIP" or "deflate" throw here instead of
            // being passed through.
            throw new InvalidOperationException("Unknown encoding type");
        }

        public static byte[] ReadFromStream(Stream stream)
        {
            const int bufferSize = 4096;

            var read = new byte[bufferSize];
            using (var memoryStream = new MemoryStream())
            {
                // Reads in 4096-byte chunks until Read returns 0, which marks the end of the
                // stream, so the whole body is collected however it is split.
                while (stream.CanRead)
                {
                    var bytesRead = stream.Read(read, 0, bufferSize);
                    if (bytesRead == 0) 
                        break;

                    memoryStream.Write(read, 0, bytesRead);
                }
                return memoryStream.ToArray();
            }
        }

        public static Stream GetStream(Stream originalStream, StreamEncodingType encoding)
        {
            switch (encoding)
            {
                case StreamEncodingType.GZip:
                    // The returned stream wraps the original, so reading it yields decompressed
                    // bytes.
                    return new GZipStream(originalStream, CompressionMode.Decompress);
            }
            return originalStream;
        }

        public static byte[] ReadFromFile(string path)
        {
            using (var fileStream = new FileStream(path, FileMode.Open, FileAccess.Read))
            {
                var bytes = (int) fileStream.Length;
                var data = new byte[bytes];
                fileStream.Read(data, 0, bytes);
                return data;
            }
        }

        public static void SaveToFile(byte[] data, string path)
        {
            // The target file must already exist. Missing paths, null data and empty paths all
            // throw ArgumentException.
            if (data == null || string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                throw new ArgumentException();
            }

            // An empty array returns before the file is opened, so the existing contents are left
            // untouched.
            if (data.Length == 0)
            {
                return;
            }

            // FileMode.Create truncates the existing file, so its old contents are fully replaced.
            using (var fileStream = new FileStream(path, FileMode.Create, FileAccess.Write))
            {
                fileStream.Write(data, 0, data.Length);
            }
        }

        public static string TryDecodeBytesToString(byte[] dataBytes, string contentType, string charset)
        {
            // Only the exact, case-sensitive content types "text/html" and "application/json" are
            // decoded. Any other type, a missing charset or null bytes give null.
            if (string.IsNullOrEmpty(contentType) || string.IsNullOrEmpty(charset) ||
                (contentType != "text/html" && contentType != JsonEncodingType) || dataBytes == null)
            {
                return null;
            }

            var encoding = EncodingsProvider.GetCorrectEncoding(charset);
            var preamble = encoding.GetPreamble();

            var skippedSymbols = 0;
            var symbolToRead = dataBytes.Length;
            // Skips a byte-order mark that matches the encoding's preamble. With a three-byte
            // UTF-8 preamble and a 10-byte buffer, decoding starts at offset 3 and reads 7 bytes.
            // An empty preamble matches with nothing skipped.
            if (BytesStartsWith(dataBytes, preamble))
            {
                skippedSymbols = preamble.Length;
                symbolToRead -= preamble.Length;
            }

            return encoding.GetString(dataBytes, skippedSymbols, symbolToRead);
        }

        public static bool BytesStartsWith(byte[] target, byte[] preamble)
        {
            // A null array, or a target shorter than the preamble, never matches. An empty
            // preamble always matches, because the loop does not run.
            if (target == null || preamble == null || target.Length < preamble.Length)
            {
                return false;
            }

            for (var i = 0; i < preamble.Length; i++)
            {
                if (target[i] != preamble[i])
                {
                    return false;
                }
            }

            return true;
        }

        public static byte[] EncodeToBytes(string data, StreamEncodingType encoding)
        {
            switch(encoding)
            {
                case StreamEncodingType.GZip:
                    return GZipStream.CompressString(data);
            }
            // Any mode other than GZip, including NoEncoding, sends plain UTF-8 bytes.
            return Encoding.UTF8.GetBytes(data);
        }
    }
}
