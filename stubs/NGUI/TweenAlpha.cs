// Stand-in for the NGUI interface kit: TweenAlpha, which fades the widget or panel of its object.
using UnityEngine;

public class TweenAlpha : UITweener
{
    public float from = 1f;

    public float to = 1f;

    private UIRect mRect;

    public float value
    {
        get
        {
            UIRect rect = cachedRect;
            return rect != null ? rect.alpha : 1f;
        }
        set
        {
            UIRect rect = cachedRect;
            if (rect != null)
            {
                rect.alpha = value;
            }
        }
    }

    private UIRect cachedRect
    {
        get
        {
            if (mRect == null)
            {
                mRect = GetComponent<UIRect>();
            }
            return mRect;
        }
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        value = Mathf.Lerp(from, to, factor);
    }

    /// <summary>
    /// Fades from the current alpha to alpha over the duration; at once when the duration is 0.
    /// </summary>
    public static TweenAlpha Begin(GameObject go, float duration, float alpha)
    {
        TweenAlpha comp = Begin<TweenAlpha>(go, duration);
        comp.from = comp.value;
        comp.to = alpha;

        if (duration <= 0f)
        {
            comp.Sample(1f, true);
            comp.enabled = false;
        }
        return comp;
    }
}
