// Stand-in for the NGUI interface kit: EventDelegate, a callback kept in a list of listeners
// (button clicks, tween ends, input changes). One that a scene sets names a component and its
// method, and is saved with its object, so a copy calls the copy's component.
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class EventDelegate
{
    public delegate void Callback();

    [SerializeField]
    private MonoBehaviour mTarget;

    [SerializeField]
    private string mMethodName;

    private Callback mCallback;

    /// <summary>
    /// Removed from its list once it has run.
    /// </summary>
    public bool oneShot;

    public EventDelegate(Callback call)
    {
        mCallback = call;
    }

    public EventDelegate(MonoBehaviour target, string methodName)
    {
        mTarget = target;
        mMethodName = methodName;
    }

    private Callback callback
    {
        get
        {
            if (mCallback == null && mTarget != null && !string.IsNullOrEmpty(mMethodName))
            {
                mCallback = (Callback)Delegate.CreateDelegate(typeof(Callback), mTarget, mMethodName);
            }
            return mCallback;
        }
    }

    public bool isValid
    {
        get { return callback != null; }
    }

    public bool Execute()
    {
        if (callback == null)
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
            return Equals(callback, other.callback);
        }
        var call = obj as Callback;
        return call != null && Equals(callback, call);
    }

    public override int GetHashCode()
    {
        return callback == null ? 0 : callback.GetHashCode();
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
                if (del.oneShot)
                {
                    list.Remove(del);
                }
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
        return Add(list, callback, false);
    }

    /// <summary>
    /// Adds the callback unless the list already holds it; a one-shot one leaves the list once it has run.
    /// </summary>
    public static EventDelegate Add(List<EventDelegate> list, Callback callback, bool oneShot)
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
        del.oneShot = oneShot;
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
