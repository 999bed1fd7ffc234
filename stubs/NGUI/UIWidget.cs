// Stand-in for the NGUI interface kit: UIWidget, a rectangle of the interface with a size, pivot,
// colour, depth and hue/saturation/brightness tint, held by the panel above it. Nothing is drawn.
using System;
using UnityEngine;

public class UIWidget : UIRect
{
    public enum Pivot
    {
        TopLeft,
        Top,
        TopRight,
        Left,
        Center,
        Right,
        BottomLeft,
        Bottom,
        BottomRight,
    }

    public delegate void OnDimensionsChanged();

    /// <summary>
    /// Called when the width or height changes.
    /// </summary>
    public OnDimensionsChanged onChange;

    /// <summary>
    /// Raised when the alpha that the widget shows with (its own times its panel's) changes.
    /// </summary>
    public event Action FinalAlphaChanged;

    protected Color mColor = Color.white;

    protected Pivot mPivot = Pivot.Center;

    protected int mWidth = 100;

    protected int mHeight = 100;

    protected int mDepth;

    protected Vector3 mHsv = UIGeometry.HSVzero;

    protected Material mMaterial;

    /// <summary>
    /// Set when anything that the widget would draw has changed.
    /// </summary>
    protected bool mChanged = true;

    private UIPanel mPanel;

    /// <summary>
    /// The panel that holds the widget: the nearest one above it.
    /// </summary>
    public UIPanel panel
    {
        get { return mPanel != null ? mPanel : NGUITools.FindInParents<UIPanel>(gameObject); }
    }

    public Color color
    {
        get { return mColor; }
        set
        {
            if (mColor == value)
            {
                return;
            }
            bool alphaChanged = mColor.a != value.a;
            mColor = value;
            MarkAsChanged();
            if (alphaChanged)
            {
                RaiseFinalAlphaChanged();
            }
        }
    }

    public override float alpha
    {
        get { return mColor.a; }
        set
        {
            Color c = mColor;
            c.a = value;
            color = c;
        }
    }

    /// <summary>
    /// Hue shift, saturation and brightness factors; HSVzero leaves the colours as they are.
    /// </summary>
    public Vector3 Hsv
    {
        get { return mHsv; }
        set
        {
            if (mHsv == value)
            {
                return;
            }
            mHsv = value;
            MarkAsChanged();
        }
    }

    public float HueShift
    {
        get { return mHsv.x; }
        set { Hsv = new Vector3(value, mHsv.y, mHsv.z); }
    }

    public float Saturation
    {
        get { return mHsv.y; }
        set { Hsv = new Vector3(mHsv.x, value, mHsv.z); }
    }

    public float Brightness
    {
        get { return mHsv.z; }
        set { Hsv = new Vector3(mHsv.x, mHsv.y, value); }
    }

    /// <summary>
    /// Changing the pivot moves the transform so that the rectangle stays where it is.
    /// </summary>
    public Pivot pivot
    {
        get { return mPivot; }
        set
        {
            if (mPivot == value)
            {
                return;
            }
            Vector3 before = worldCorners[0];
            mPivot = value;
            Vector3 after = worldCorners[0];
            Transform t = cachedTransform;
            t.position += before - after;
            MarkAsChanged();
        }
    }

    public Vector2 pivotOffset
    {
        get { return NGUIMath.GetPivotOffset(mPivot); }
    }

    public int depth
    {
        get { return mDepth; }
        set
        {
            if (mDepth == value)
            {
                return;
            }
            mDepth = value;
            if (mPanel != null)
            {
                mPanel.SortWidgets();
            }
            MarkAsChanged();
        }
    }

    public int width
    {
        get { return mWidth; }
        set { SetDimensions(value, mHeight); }
    }

    public int height
    {
        get { return mHeight; }
        set { SetDimensions(mWidth, value); }
    }

    public virtual int minWidth
    {
        get { return 2; }
    }

    public virtual int minHeight
    {
        get { return 2; }
    }

    public Vector2 localSize
    {
        get { return new Vector2(mWidth, mHeight); }
    }

    /// <summary>
    /// Sets both sides at once, kept at least at the minimum size, around the pivot.
    /// </summary>
    public void SetDimensions(int w, int h)
    {
        w = Mathf.Max(w, minWidth);
        h = Mathf.Max(h, minHeight);
        if (w == mWidth && h == mHeight)
        {
            return;
        }
        mWidth = w;
        mHeight = h;
        MarkAsChanged();
        RaiseSizeChanged();
        if (onChange != null)
        {
            onChange();
        }
    }

    public override void SetRect(float x, float y, float width, float height)
    {
        Vector2 offset = pivotOffset;
        Transform t = cachedTransform;
        Vector3 pos = t.localPosition;
        var newPos = new Vector3(Mathf.Lerp(x, x + width, offset.x), Mathf.Lerp(y, y + height, offset.y), pos.z);
        if (newPos != pos)
        {
            t.localPosition = newPos;
        }
        SetDimensions(Mathf.RoundToInt(width), Mathf.RoundToInt(height));
    }

    public override Vector3[] localCorners
    {
        get
        {
            Vector2 offset = pivotOffset;
            float x0 = -offset.x * mWidth;
            float y0 = -offset.y * mHeight;
            float x1 = x0 + mWidth;
            float y1 = y0 + mHeight;
            return new[]
            {
                new Vector3(x0, y0),
                new Vector3(x0, y1),
                new Vector3(x1, y1),
                new Vector3(x1, y0),
            };
        }
    }

    /// <summary>
    /// The drawn area in the widget's own space: left, bottom, right, top.
    /// </summary>
    public virtual Vector4 drawingDimensions
    {
        get
        {
            Vector3[] corners = localCorners;
            return new Vector4(corners[0].x, corners[0].y, corners[2].x, corners[2].y);
        }
    }

    public virtual Material material
    {
        get { return mMaterial; }
        set { mMaterial = value; }
    }

    /// <summary>
    /// The texture of the widget's material.
    /// </summary>
    public virtual Texture mainTexture
    {
        get
        {
            Material mat = material;
            return mat != null ? mat.mainTexture : null;
        }
        set
        {
            Material mat = material;
            if (mat != null)
            {
                mat.mainTexture = value;
            }
        }
    }

    /// <summary>
    /// The alpha the widget shows with: its own times its panel's.
    /// </summary>
    public float finalAlpha
    {
        get
        {
            UIPanel p = panel;
            return mColor.a * (p != null ? p.alpha : 1f);
        }
    }

    public bool isVisible
    {
        get { return enabled && gameObject.activeInHierarchy && finalAlpha > 0.001f; }
    }

    /// <summary>
    /// Marks the widget, and with includeChildren the widgets under it, as changed.
    /// </summary>
    public void Invalidate(bool includeChildren)
    {
        MarkAsChanged();
        if (includeChildren)
        {
            foreach (var child in GetComponentsInChildren<UIWidget>())
            {
                child.MarkAsChanged();
            }
        }
    }

    public virtual void MarkAsChanged()
    {
        mChanged = true;
    }

    /// <summary>
    /// Puts the widget on whole pixels.
    /// </summary>
    public virtual void MakePixelPerfect()
    {
        Transform t = cachedTransform;
        Vector3 pos = t.localPosition;
        pos.x = Mathf.Round(pos.x);
        pos.y = Mathf.Round(pos.y);
        t.localPosition = pos;
    }

    /// <summary>
    /// Adds the widget's geometry to the buffers; a plain widget has none.
    /// </summary>
    public virtual void OnFill(BetterList<Vector3> verts, BetterList<Vector2> uvs, BetterList<Color32> cols)
    {
    }

    internal void RaiseFinalAlphaChanged()
    {
        if (FinalAlphaChanged != null)
        {
            FinalAlphaChanged();
        }
    }

    /// <summary>
    /// Moves and sizes the widget so that its anchored sides meet their targets.
    /// </summary>
    protected override void OnAnchor()
    {
        float left, bottom, right, top;
        GetEdges(out left, out bottom, out right, out top);

        left = AnchorEdge(leftAnchor, true, left);
        right = AnchorEdge(rightAnchor, true, right);
        bottom = AnchorEdge(bottomAnchor, false, bottom);
        top = AnchorEdge(topAnchor, false, top);

        Vector2 offset = pivotOffset;
        Transform t = cachedTransform;
        Vector3 pos = t.localPosition;
        var newPos = new Vector3(Mathf.Lerp(left, right, offset.x), Mathf.Lerp(bottom, top, offset.y), pos.z);
        if (newPos != pos)
        {
            t.localPosition = newPos;
        }
        SetDimensions(Mathf.RoundToInt(right - left), Mathf.RoundToInt(top - bottom));
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        mPanel = NGUITools.FindInParents<UIPanel>(gameObject);
        if (mPanel != null)
        {
            mPanel.AddWidget(this);
        }
    }

    protected override void OnDisable()
    {
        if (mPanel != null)
        {
            mPanel.RemoveWidget(this);
            mPanel = null;
        }
        base.OnDisable();
    }
}
