// Stand-in for the NGUI interface kit: TweenPosition, which moves its object from one position to
// another.
using UnityEngine;

public class TweenPosition : UITweener
{
    public Vector3 from;

    public Vector3 to;

    /// <summary>
    /// Whether from and to are world positions rather than local ones.
    /// </summary>
    public bool worldSpace;

    public Vector3 value
    {
        get { return worldSpace ? transform.position : transform.localPosition; }
        set
        {
            if (worldSpace)
            {
                transform.position = value;
            }
            else
            {
                transform.localPosition = value;
            }
        }
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        value = from * (1f - factor) + to * factor;
    }

    /// <summary>
    /// Moves the object from where it is to pos over the duration; at once when the duration is 0.
    /// </summary>
    public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
    {
        TweenPosition comp = Begin<TweenPosition>(go, duration);
        comp.from = comp.value;
        comp.to = pos;

        if (duration <= 0f)
        {
            comp.Sample(1f, true);
            comp.enabled = false;
        }
        return comp;
    }

    /// <summary>
    /// The same, shaped by the given curve.
    /// </summary>
    public static TweenPosition Begin(GameObject go, float duration, Vector3 pos, AnimationCurve curve)
    {
        TweenPosition comp = Begin<TweenPosition>(go, duration);
        comp.animationCurve = curve;
        comp.from = comp.value;
        comp.to = pos;

        if (duration <= 0f)
        {
            comp.Sample(1f, true);
            comp.enabled = false;
        }
        return comp;
    }
}
