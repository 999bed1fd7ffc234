// Stand-in for the NGUI interface kit: EventDelegate, a callback kept in a list of listeners
// (button clicks, tween ends, input changes).
using System.Collections.Generic;

public class EventDelegate
{
    public delegate void Callback();

    private readonly Callback mCallback;

    /// <summary>
    /// A one-shot delegate is dropped from its list after it runs once.
    /// </summary>
    public bool oneShot;

    public EventDelegate(Callback call)
    {
        mCallback = call;
    }

    public bool isValid
    {
        get { return mCallback != null; }
    }

    public bool Execute()
    {
        if (mCallback == null)
        {
            return false;
        }
        mCallback();
        return true;
    }

    public override bool Equals(object obj)
    {
        var other = obj as EventDelegate;
        if (other != null)
        {
            return Equals(mCallback, other.mCallback);
        }
        var callback = obj as Callback;
        return callback != null && Equals(mCallback, callback);
    }

    public override int GetHashCode()
    {
        return mCallback == null ? 0 : mCallback.GetHashCode();
    }

    /// <summary>
    /// Runs every valid delegate of the list in order; one-shot ones are removed after running.
    /// </summary>
    public static void Execute(List<EventDelegate> list)
    {
        if (list == null)
        {
            return;
        }
        for (int i = 0; i < list.Count; )
        {
            var del = list[i];
            if (del == null)
            {
                list.RemoveAt(i);
                continue;
            }
            del.Execute();
            // The callback may have changed the list.
            if (i >= list.Count || list[i] != del)
            {
                continue;
            }
            if (del.oneShot)
            {
                list.RemoveAt(i);
                continue;
            }
            i++;
        }
    }

    public static bool IsValid(List<EventDelegate> list)
    {
        if (list == null)
        {
            return false;
        }
        foreach (var del in list)
        {
            if (del != null && del.isValid)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Replaces the whole list with the one callback.
    /// </summary>
    public static EventDelegate Set(List<EventDelegate> list, Callback callback)
    {
        if (list == null)
        {
            return null;
        }
        list.Clear();
        var del = new EventDelegate(callback);
        list.Add(del);
        return del;
    }

    /// <summary>
    /// Adds the callback unless the list already holds it.
    /// </summary>
    public static EventDelegate Add(List<EventDelegate> list, Callback callback)
    {
        if (list == null)
        {
            return null;
        }
        foreach (var existing in list)
        {
            if (existing != null && existing.Equals(callback))
            {
                return existing;
            }
        }
        var del = new EventDelegate(callback);
        list.Add(del);
        return del;
    }

    public static bool Remove(List<EventDelegate> list, Callback callback)
    {
        if (list == null)
        {
            return false;
        }
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i] != null && list[i].Equals(callback))
            {
                list.RemoveAt(i);
                return true;
            }
        }
        return false;
    }
}
