// Stand-in for the Zlib library's CompressionMode (namespace Zlib), as GZipStream takes it.
namespace Zlib
{
    public enum CompressionMode
    {
        Compress,
        Decompress
    }
}
