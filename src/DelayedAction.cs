/*
 * Base component that runs the subclass's Action at the moment picked by DoOn. Awake, OnEnable and
 * FixedUpdate call it directly when DoOn matches, and the Start coroutine handles Start and the
 * three waiting moments. Enable and FixedUpdate may fire many times, on every enable or physics
 * step.
 */
using UnityEngine;
using System.Collections;

public abstract class DelayedAction : MonoBehaviour
{
    public enum Moment
    {
        Awake,
        Start,
        Enable,
        WaitForEndOfFrame,
        FixedUpdate,
        WaitForFrames,
        WaitForSeconds,
    }

    public Moment DoOn;
    public abstract void Action();
    public float Seconds = 1;
    public int Frames = 1;

    void Awake()
    {
        if (DoOn == Moment.Awake)
        {
            Action();
        }
    }

    IEnumerator Start()
    {
        switch (DoOn)
        {
            case Moment.Start:
                Action();
            break;
            case Moment.WaitForEndOfFrame:
                yield return new WaitForEndOfFrame();
                Action();
            break;
            case Moment.WaitForFrames:
                // Each yield null waits one frame, so Frames = 3 runs Action three frames after
                // Start; zero or less runs it at once.
                for (int i = 0; i < Frames; i++)
                {
                    yield return null;
                }
                Action();
            break;
            case Moment.WaitForSeconds:
                yield return new WaitForSeconds(Seconds);
                Action();
            break;
        }
    }

    void OnEnable()
    {
        if (DoOn == Moment.Enable)
        {
            Action();
        }
    }

    void FixedUpdate()
    {
        if (DoOn == Moment.FixedUpdate)
        {
            Action();
        }
    }
}
