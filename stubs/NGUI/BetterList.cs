// Stand-in for the NGUI interface kit: BetterList<T>, a list whose backing array and count are
// open to the caller.
using System.Collections.Generic;

public class BetterList<T>
{
    /// <summary>
    /// The backing array; it may be longer than size.
    /// </summary>
    public T[] buffer;

    /// <summary>
    /// The number of items in use.
    /// </summary>
    public int size;

    public T this[int i]
    {
        get { return buffer[i]; }
        set { buffer[i] = value; }
    }

    public void Clear()
    {
        size = 0;
    }

    /// <summary>
    /// Grows the backing array to exactly the given capacity when it is shorter.
    /// </summary>
    public void Reserve(int capacity)
    {
        if (buffer == null || buffer.Length < capacity)
        {
            var newBuffer = new T[capacity];
            if (buffer != null && size > 0)
            {
                System.Array.Copy(buffer, newBuffer, size);
            }
            buffer = newBuffer;
        }
    }

    /// <summary>
    /// Sets the count, growing the backing array when needed.
    /// </summary>
    public void Resize(int newSize)
    {
        Reserve(newSize);
        size = newSize;
    }

    /// <summary>
    /// Sets the count and makes the backing array exactly that long, so that it can be handed on
    /// whole.
    /// </summary>
    public void ResizeTrimmed(int newSize)
    {
        if (buffer == null || buffer.Length != newSize)
        {
            var newBuffer = new T[newSize];
            if (buffer != null)
            {
                System.Array.Copy(buffer, newBuffer, System.Math.Min(size, newSize));
            }
            buffer = newBuffer;
        }
        size = newSize;
    }

    public void Add(T item)
    {
        if (buffer == null || size == buffer.Length)
        {
            Reserve(buffer == null ? 32 : System.Math.Max(32, buffer.Length * 2));
        }
        buffer[size++] = item;
    }

    public void AddRange(T[] items)
    {
        Reserve(size + items.Length);
        System.Array.Copy(items, 0, buffer, size, items.Length);
        size += items.Length;
    }

    public bool Remove(T item)
    {
        var comparer = EqualityComparer<T>.Default;
        for (int i = 0; i < size; i++)
        {
            if (comparer.Equals(buffer[i], item))
            {
                size--;
                System.Array.Copy(buffer, i + 1, buffer, i, size - i);
                buffer[size] = default(T);
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// A copy holding exactly the items in use.
    /// </summary>
    public T[] ToArray()
    {
        var result = new T[size];
        if (size > 0)
        {
            System.Array.Copy(buffer, result, size);
        }
        return result;
    }
}
