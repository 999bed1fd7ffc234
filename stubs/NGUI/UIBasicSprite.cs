// Stand-in for the NGUI interface kit: UIBasicSprite, the base of sprite and texture widgets:
// how the image is laid out (simple, sliced, tiled, filled), flipped and filled.
using UnityEngine;

public class UIBasicSprite : UIWidget
{
    public enum Type
    {
        Simple,
        Sliced,
        Tiled,
        Filled,
        Advanced,
    }

    public enum Flip
    {
        Nothing,
        Horizontally,
        Vertically,
        Both,
    }

    protected Type mType = Type.Simple;

    protected Flip mFlip = Flip.Nothing;

    protected float mFillAmount = 1f;

    /// <summary>
    /// The part of the rectangle that is drawn, as fractions: left, bottom, right, top.
    /// </summary>
    protected Vector4 mDrawRegion = new Vector4(0f, 0f, 1f, 1f);

    public virtual Type type
    {
        get { return mType; }
        set
        {
            if (mType == value)
            {
                return;
            }
            mType = value;
            MarkAsChanged();
        }
    }

    public Flip flip
    {
        get { return mFlip; }
        set
        {
            if (mFlip == value)
            {
                return;
            }
            mFlip = value;
            MarkAsChanged();
        }
    }

    /// <summary>
    /// How much of a filled sprite shows, 0 to 1.
    /// </summary>
    public float fillAmount
    {
        get { return mFillAmount; }
        set
        {
            float amount = Mathf.Clamp01(value);
            if (mFillAmount == amount)
            {
                return;
            }
            mFillAmount = amount;
            MarkAsChanged();
        }
    }

    /// <summary>
    /// The image's border in pixels (left, bottom, right, top), kept unstretched when sliced.
    /// </summary>
    public virtual Vector4 border
    {
        get { return Vector4.zero; }
    }

    public virtual float pixelSize
    {
        get { return 1f; }
    }

    public virtual bool premultipliedAlpha
    {
        get { return false; }
    }

    /// <summary>
    /// A sliced sprite is at least as wide as its left and right borders.
    /// </summary>
    public override int minWidth
    {
        get
        {
            if (type == Type.Sliced || type == Type.Advanced)
            {
                Vector4 b = border * pixelSize;
                return Mathf.Max(base.minWidth, Mathf.RoundToInt(b.x + b.z));
            }
            return base.minWidth;
        }
    }

    public override int minHeight
    {
        get
        {
            if (type == Type.Sliced || type == Type.Advanced)
            {
                Vector4 b = border * pixelSize;
                return Mathf.Max(base.minHeight, Mathf.RoundToInt(b.y + b.w));
            }
            return base.minHeight;
        }
    }

    /// <summary>
    /// Adds one quad over the drawn area showing the outer texture rectangle, flipped as set.
    /// </summary>
    protected void Fill(BetterList<Vector3> verts, BetterList<Vector2> uvs, BetterList<Color32> cols, Rect outer, Rect inner)
    {
        Vector4 v = drawingDimensions;

        float u0 = outer.xMin, u1 = outer.xMax, v0 = outer.yMin, v1 = outer.yMax;
        if (mFlip == Flip.Horizontally || mFlip == Flip.Both)
        {
            float u = u0;
            u0 = u1;
            u1 = u;
        }
        if (mFlip == Flip.Vertically || mFlip == Flip.Both)
        {
            float t = v0;
            v0 = v1;
            v1 = t;
        }

        verts.Add(new Vector3(v.x, v.y));
        verts.Add(new Vector3(v.x, v.w));
        verts.Add(new Vector3(v.z, v.w));
        verts.Add(new Vector3(v.z, v.y));

        uvs.Add(new Vector2(u0, v0));
        uvs.Add(new Vector2(u0, v1));
        uvs.Add(new Vector2(u1, v1));
        uvs.Add(new Vector2(u1, v0));

        Color c = mColor;
        c.a = finalAlpha;
        Color32 c32 = c;
        for (int i = 0; i < 4; i++)
        {
            cols.Add(c32);
        }
    }
}
