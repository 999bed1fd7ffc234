// Stand-in for the NGUI interface kit: TweenColor, which changes the colour of the widget of its
// object, or else of its renderer's material.
using UnityEngine;

public class TweenColor : UITweener
{
    public Color from = Color.white;

    public Color to = Color.white;

    public Color value
    {
        get
        {
            UIWidget widget = GetComponent<UIWidget>();
            if (widget != null)
            {
                return widget.color;
            }
            Renderer ren = GetComponent<Renderer>();
            return ren != null ? ren.material.color : Color.black;
        }
        set
        {
            UIWidget widget = GetComponent<UIWidget>();
            if (widget != null)
            {
                widget.color = value;
                return;
            }
            Renderer ren = GetComponent<Renderer>();
            if (ren != null)
            {
                ren.material.color = value;
            }
        }
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        value = Color.Lerp(from, to, factor);
    }

    /// <summary>
    /// Changes from the current colour to color over the duration; at once when the duration is 0.
    /// </summary>
    public static TweenColor Begin(GameObject go, float duration, Color color)
    {
        TweenColor comp = Begin<TweenColor>(go, duration);
        comp.from = comp.value;
        comp.to = color;

        if (duration <= 0f)
        {
            comp.Sample(1f, true);
            comp.enabled = false;
        }
        return comp;
    }
}
