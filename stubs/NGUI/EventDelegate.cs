// Stand-in for the NGUI interface kit: EventDelegate, a callback kept in a list of listeners
// (button clicks, tween ends, input changes).
using System.Collections.Generic;

public class EventDelegate
{
    public delegate void Callback();

    private readonly Callback mCallback;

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
    /// Runs the delegates of the list in order, as the list stood when the call began.
    /// </summary>
    public static void Execute(List<EventDelegate> list)
    {
        if (list == null)
        {
            return;
        }
        foreach (var del in list.ToArray())
        {
            if (del != null)
            {
                del.Execute();
            }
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
