// Stand-in for the NGUI interface kit: UIProgressBar, a bar filled from 0 to 1 in a direction,
// shown by its foreground widget.
using UnityEngine;

public class UIProgressBar : UIWidgetContainer
{
    public enum FillDirection
    {
        LeftToRight,
        RightToLeft,
        BottomToTop,
        TopToBottom,
    }

    /// <summary>
    /// The widget that shows the filled part.
    /// </summary>
    public UIWidget foregroundWidget;

    private float mValue = 1f;

    private FillDirection mFill = FillDirection.LeftToRight;

    public FillDirection fillDirection
    {
        get { return mFill; }
        set
        {
            if (mFill == value)
            {
                return;
            }
            mFill = value;
            ForceUpdate();
        }
    }

    /// <summary>
    /// The filled fraction, kept within 0..1.
    /// </summary>
    public float value
    {
        get { return mValue; }
        set
        {
            float v = Mathf.Clamp01(value);
            if (mValue == v)
            {
                return;
            }
            mValue = v;
            ForceUpdate();
        }
    }

    /// <summary>
    /// Shows the value in the foreground: a filled sprite is filled to it, flipped for the
    /// right-to-left and top-to-bottom directions.
    /// </summary>
    public void ForceUpdate()
    {
        var sprite = foregroundWidget as UIBasicSprite;
        if (sprite == null)
        {
            return;
        }
        sprite.fillAmount = mValue;
        bool reversed = mFill == FillDirection.RightToLeft || mFill == FillDirection.TopToBottom;
        bool horizontal = mFill == FillDirection.LeftToRight || mFill == FillDirection.RightToLeft;
        sprite.flip = reversed
            ? (horizontal ? UIBasicSprite.Flip.Horizontally : UIBasicSprite.Flip.Vertically)
            : UIBasicSprite.Flip.Nothing;
    }
}
