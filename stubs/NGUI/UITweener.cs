// Stand-in for the NGUI interface kit: UITweener, the base of the tweens. A tween moves its value
// from its start to its end over its duration on the frame loop, shaped by its curve, then calls
// onFinished.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
    public enum Style
    {
        Once,
        Loop,
        PingPong,
    }

    /// <summary>
    /// The tween whose onFinished is running.
    /// </summary>
    public static UITweener current;

    public Style style = Style.Once;

    /// <summary>
    /// Maps the time fraction to the value fraction; straight by default.
    /// </summary>
    public AnimationCurve animationCurve = new AnimationCurve(new Keyframe(0f, 0f, 1f, 1f), new Keyframe(1f, 1f, 1f, 1f));

    /// <summary>
    /// Seconds to wait before moving.
    /// </summary>
    public float delay;

    public float duration = 1f;

    /// <summary>
    /// Called when a Once tween reaches its end.
    /// </summary>
    public List<EventDelegate> onFinished = new List<EventDelegate>();

    private bool mStarted;

    private float mDelayLeft;

    private float mFactor;

    private float mDirection = 1f;

    /// <summary>
    /// How far the tween has run, 0 at the start and 1 at the end.
    /// </summary>
    public float tweenFactor
    {
        get { return mFactor; }
        set { mFactor = Mathf.Clamp01(value); }
    }

    private float amountPerDelta
    {
        get { return (duration > 0f ? 1f / duration : 1000f) * mDirection; }
    }

    protected void Update()
    {
        float delta = Time.deltaTime;

        if (!mStarted)
        {
            mStarted = true;
            mDelayLeft = delay;
        }
        if (mDelayLeft > 0f)
        {
            mDelayLeft -= delta;
            return;
        }

        mFactor += amountPerDelta * delta;

        if (style == Style.Loop)
        {
            if (mFactor > 1f)
            {
                mFactor -= Mathf.Floor(mFactor);
            }
            else if (mFactor < 0f)
            {
                mFactor += Mathf.Ceil(-mFactor);
            }
        }
        else if (style == Style.PingPong)
        {
            if (mFactor > 1f)
            {
                mFactor = 1f - (mFactor - Mathf.Floor(mFactor));
                mDirection = -mDirection;
            }
            else if (mFactor < 0f)
            {
                mFactor = -mFactor;
                mFactor -= Mathf.Floor(mFactor);
                mDirection = -mDirection;
            }
        }

        if (style == Style.Once && (duration == 0f || mFactor > 1f || mFactor < 0f))
        {
            mFactor = Mathf.Clamp01(mFactor);
            Sample(mFactor, true);
            enabled = false;

            UITweener previous = current;
            current = this;
            EventDelegate.Execute(onFinished);
            current = previous;
        }
        else
        {
            Sample(mFactor, false);
        }
    }

    /// <summary>
    /// Sets the value for the given time fraction.
    /// </summary>
    public void Sample(float factor, bool isFinished)
    {
        float val = Mathf.Clamp01(factor);
        if (animationCurve != null)
        {
            val = animationCurve.Evaluate(val);
        }
        OnUpdate(val, isFinished);
    }

    /// <summary>
    /// Applies the value fraction to the tweened property.
    /// </summary>
    protected abstract void OnUpdate(float factor, bool isFinished);

    public void Play(bool forward)
    {
        mDirection = forward ? 1f : -1f;
        enabled = true;
    }

    public void PlayForward()
    {
        Play(true);
    }

    public void PlayReverse()
    {
        Play(false);
    }

    /// <summary>
    /// Goes back to the start of the current direction and shows it; the delay runs again.
    /// </summary>
    public void ResetToBeginning()
    {
        mStarted = false;
        mFactor = mDirection < 0f ? 1f : 0f;
        Sample(mFactor, false);
    }

    /// <summary>
    /// Jumps to the end of the current direction and shows it.
    /// </summary>
    public void ResetToEnd()
    {
        mStarted = false;
        mFactor = mDirection < 0f ? 0f : 1f;
        Sample(mFactor, false);
    }

    /// <summary>
    /// Stops where it is, without calling onFinished.
    /// </summary>
    public void Stop()
    {
        enabled = false;
    }

    /// <summary>
    /// Replaces the finish callbacks with this one.
    /// </summary>
    public void SetOnFinished(EventDelegate.Callback del)
    {
        EventDelegate.Set(onFinished, del);
    }

    public void AddOnFinished(EventDelegate.Callback del)
    {
        EventDelegate.Add(onFinished, del);
    }

    public void RemoveOnFinished(EventDelegate.Callback del)
    {
        EventDelegate.Remove(onFinished, del);
    }

    public virtual void SetStartToCurrentValue()
    {
    }

    public virtual void SetEndToCurrentValue()
    {
    }

    /// <summary>
    /// The object's tween of type T (added when it has none), set to run once forward from the
    /// start over the duration.
    /// </summary>
    public static T Begin<T>(GameObject go, float duration) where T : UITweener
    {
        T comp = go.GetComponent<T>();
        if (comp == null)
        {
            comp = go.AddComponent<T>();
        }
        comp.mStarted = false;
        comp.mFactor = 0f;
        comp.mDirection = 1f;
        comp.duration = duration;
        comp.style = Style.Once;
        comp.enabled = true;
        return comp;
    }
}
