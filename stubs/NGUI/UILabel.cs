// Stand-in for the NGUI interface kit: UILabel, a widget showing text. There is no font here, so
// the text is never measured: it always fits at full scale and the label keeps the size it is
// given.
using System.Text.RegularExpressions;
using UnityEngine;

public class UILabel : UIWidget
{
    public enum Effect
    {
        None,
        Shadow,
        Outline,
        Outline8,
    }

    /// <summary>
    /// What the label does when the text does not fit.
    /// </summary>
    public enum Overflow
    {
        ShrinkContent,
        ClampContent,
        ResizeFreely,
        ResizeHeight,
    }

    private static readonly Regex UrlTag = new Regex(@"\[url=([^\]]*)\]");

    protected Overflow mOverflow = Overflow.ShrinkContent;

    /// <summary>
    /// The scale the text is shown at after processing; 1 when it fits.
    /// </summary>
    protected float mScale = 1f;

    private string mText = "";

    private int mFontSize = 16;

    private NGUIText.Alignment mAlignment = NGUIText.Alignment.Automatic;

    private Effect mEffectStyle = Effect.None;

    private Color mEffectColor = Color.black;

    private Vector2 mEffectDistance = Vector2.one;

    private bool mShouldBeProcessed = true;

    private Font mTrueTypeFont;

    /// <summary>
    /// When set, assigning the same text again processes it again.
    /// </summary>
    public bool ForceUpdate;

    /// <summary>
    /// Whether long lines wrap at the label's width.
    /// </summary>
    public bool ShouldWrapText = true;

    public string text
    {
        get { return mText; }
        set
        {
            if (value == null)
            {
                value = "";
            }
            if (mText == value && !ForceUpdate)
            {
                return;
            }
            mText = value;
            MarkAsChanged();
            ProcessPending();
        }
    }

    public Font trueTypeFont
    {
        get { return mTrueTypeFont; }
        set
        {
            if (mTrueTypeFont == value)
            {
                return;
            }
            mTrueTypeFont = value;
            MarkAsChanged();
        }
    }

    public int fontSize
    {
        get { return mFontSize; }
        set
        {
            if (mFontSize == value)
            {
                return;
            }
            mFontSize = value;
            MarkAsChanged();
            ProcessPending();
        }
    }

    public Overflow overflowMethod
    {
        get { return mOverflow; }
        set
        {
            if (mOverflow == value)
            {
                return;
            }
            mOverflow = value;
            MarkAsChanged();
        }
    }

    public NGUIText.Alignment alignment
    {
        get { return mAlignment; }
        set
        {
            if (mAlignment == value)
            {
                return;
            }
            mAlignment = value;
            MarkAsChanged();
        }
    }

    public Effect effectStyle
    {
        get { return mEffectStyle; }
        set
        {
            if (mEffectStyle == value)
            {
                return;
            }
            mEffectStyle = value;
            MarkAsChanged();
        }
    }

    public Color effectColor
    {
        get { return mEffectColor; }
        set
        {
            if (mEffectColor == value)
            {
                return;
            }
            mEffectColor = value;
            MarkAsChanged();
        }
    }

    public Vector2 effectDistance
    {
        get { return mEffectDistance; }
        set
        {
            if (mEffectDistance == value)
            {
                return;
            }
            mEffectDistance = value;
            MarkAsChanged();
        }
    }

    public override void MarkAsChanged()
    {
        mShouldBeProcessed = true;
        base.MarkAsChanged();
    }

    /// <summary>
    /// Lays the text out in the label. With no font to measure, the text fits at full scale.
    /// </summary>
    protected virtual void ProcessText(bool legacyMode, bool full)
    {
        mScale = 1f;
    }

    private void ProcessPending()
    {
        mShouldBeProcessed = false;
        ProcessText(false, true);
    }

    /// <summary>
    /// The link of the [url=...] tag under the world point. Without glyph positions the label
    /// cannot tell its links apart, so a point inside the label gives its first link.
    /// </summary>
    public string GetUrlAtPosition(Vector3 worldPos)
    {
        Vector3[] corners = localCorners;
        Vector3 local = cachedTransform.InverseTransformPoint(worldPos);
        if (local.x < corners[0].x || local.x > corners[2].x || local.y < corners[0].y || local.y > corners[2].y)
        {
            return null;
        }
        Match match = UrlTag.Match(mText);
        return match.Success ? match.Groups[1].Value : null;
    }

    /// <summary>
    /// Whether the whole text fits the label, with the part that fits. Text is never measured
    /// (there is no font), so it always fits.
    /// </summary>
    public bool Wrap(string text, out string final)
    {
        final = text;
        return true;
    }

    public override void SelfUpdate()
    {
        base.SelfUpdate();
        if (mShouldBeProcessed)
        {
            ProcessPending();
        }
    }

    protected override void OnUpdate()
    {
        base.OnUpdate();
        if (mShouldBeProcessed)
        {
            ProcessPending();
        }
    }
}
