// Stand-in for the NGUI interface kit: ByteReader, which reads a text asset line by line and as a
// "key = value" table.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class ByteReader
{
    private readonly byte[] mBuffer;

    private int mOffset;

    public ByteReader(byte[] bytes)
    {
        mBuffer = bytes;
        // A UTF-8 byte order mark is skipped.
        if (mBuffer != null && mBuffer.Length >= 3 && mBuffer[0] == 0xEF && mBuffer[1] == 0xBB && mBuffer[2] == 0xBF)
        {
            mOffset = 3;
        }
    }

    public ByteReader(TextAsset asset) : this(asset.bytes)
    {
    }

    public bool canRead
    {
        get { return mBuffer != null && mOffset < mBuffer.Length; }
    }

    /// <summary>
    /// The next line without its line break, or null at the end.
    /// </summary>
    public string ReadLine()
    {
        if (!canRead)
        {
            return null;
        }
        int start = mOffset;
        while (mOffset < mBuffer.Length && mBuffer[mOffset] != (byte)'\n' && mBuffer[mOffset] != (byte)'\r')
        {
            mOffset++;
        }
        string line = Encoding.UTF8.GetString(mBuffer, start, mOffset - start);
        if (mOffset < mBuffer.Length && mBuffer[mOffset] == (byte)'\r')
        {
            mOffset++;
        }
        if (mOffset < mBuffer.Length && mBuffer[mOffset] == (byte)'\n')
        {
            mOffset++;
        }
        return line;
    }

    /// <summary>
    /// Reads "key = value" lines into a table. Blank lines, lines starting with "//" and lines
    /// without '=' are skipped; a written "\n" in a value becomes a line break; a later key
    /// replaces an earlier one.
    /// </summary>
    public Dictionary<string, string> ReadDictionary()
    {
        var dict = new Dictionary<string, string>();
        string line;
        while ((line = ReadLine()) != null)
        {
            if (line.Length == 0 || line.StartsWith("//"))
            {
                continue;
            }
            int split = line.IndexOf('=');
            if (split < 0)
            {
                continue;
            }
            string key = line.Substring(0, split).Trim();
            string value = line.Substring(split + 1).Trim().Replace("\\n", "\n");
            if (key.Length > 0)
            {
                dict[key] = value;
            }
        }
        return dict;
    }
}
