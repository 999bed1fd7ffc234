// Stand-in for the NGUI interface kit: UIPanel, which holds the widgets under it, sorted by depth,
// and can clip them to a region. Nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIPanel : UIRect
{
    /// <summary>
    /// Every enabled panel.
    /// </summary>
    public static List<UIPanel> list = new List<UIPanel>();

    /// <summary>
    /// The enabled widgets held by this panel, in depth order.
    /// </summary>
    public List<UIWidget> widgets = new List<UIWidget>();

    public event Action<UIWidget> OnWidgetAdded;

    public event Action<UIWidget> OnWidgetRemoved;

    /// <summary>
    /// Whether GlobalDepth orders this panel among all panels.
    /// </summary>
    public bool HasGlobalDedth;

    public int GlobalDepth;

    /// <summary>
    /// The clip region: centre x, y and size z, w in the panel's space; a region without size
    /// means the panel does not clip and spans the screen.
    /// </summary>
    public Vector4 baseClipRegion;

    /// <summary>
    /// How many units at the clip region's edges fade out.
    /// </summary>
    public Vector2 clipSoftness = new Vector2(4f, 4f);

    private float mAlpha = 1f;

    private int mDepth;

    private Vector2 mClipOffset;

    public override float alpha
    {
        get { return mAlpha; }
        set
        {
            float a = Mathf.Clamp01(value);
            if (mAlpha == a)
            {
                return;
            }
            mAlpha = a;
            foreach (var widget in widgets.ToArray())
            {
                widget.RaiseFinalAlphaChanged();
            }
        }
    }

    public int depth
    {
        get { return mDepth; }
        set { mDepth = value; }
    }

    /// <summary>
    /// How far the clip region has been moved, as scroll views do.
    /// </summary>
    public Vector2 clipOffset
    {
        get { return mClipOffset; }
        set { mClipOffset = value; }
    }

    private bool hasClipping
    {
        get { return baseClipRegion.z > 0f && baseClipRegion.w > 0f; }
    }

    public float width
    {
        get { return GetViewSize().x; }
    }

    public float height
    {
        get { return GetViewSize().y; }
    }

    /// <summary>
    /// The size of the clip region, or of the screen in interface units when there is none.
    /// </summary>
    public Vector2 GetViewSize()
    {
        if (hasClipping)
        {
            return new Vector2(baseClipRegion.z, baseClipRegion.w);
        }
        UIRoot r = root;
        float adjustment = r != null ? r.pixelSizeAdjustment : 1f;
        return NGUITools.screenSize * adjustment;
    }

    public override Vector3[] localCorners
    {
        get
        {
            Vector2 size = GetViewSize();
            Vector2 center = hasClipping
                ? new Vector2(baseClipRegion.x, baseClipRegion.y) + mClipOffset
                : Vector2.zero;
            float x0 = center.x - size.x * 0.5f;
            float y0 = center.y - size.y * 0.5f;
            float x1 = x0 + size.x;
            float y1 = y0 + size.y;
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
    /// The clip region's sides are placed in the panel's own space.
    /// </summary>
    protected override Transform anchorSpace
    {
        get { return cachedTransform; }
    }

    /// <summary>
    /// The offset that brings content between min and max (in the panel's space) onto the visible
    /// region: small content inside it, large content over it without gaps.
    /// </summary>
    public Vector3 CalculateConstrainOffset(Vector2 min, Vector2 max)
    {
        Vector3[] corners = localCorners;
        return NGUIMath.ConstrainRect(min, max, corners[0], corners[2]);
    }

    /// <summary>
    /// Whether any part of the widget lies in the visible region.
    /// </summary>
    public bool IsVisible(UIWidget w)
    {
        Vector3[] view = localCorners;
        Transform t = cachedTransform;
        Vector3[] corners = w.worldCorners;
        Vector3 min = t.InverseTransformPoint(corners[0]);
        Vector3 max = min;
        for (int i = 1; i < corners.Length; i++)
        {
            Vector3 c = t.InverseTransformPoint(corners[i]);
            min = Vector3.Min(min, c);
            max = Vector3.Max(max, c);
        }
        return max.x >= view[0].x && min.x <= view[2].x && max.y >= view[0].y && min.y <= view[2].y;
    }

    /// <summary>
    /// Marks the panel's widgets, or with includeChildren every widget under it, as changed.
    /// </summary>
    public void Invalidate(bool includeChildren)
    {
        var targets = includeChildren ? GetComponentsInChildren<UIWidget>() : widgets.ToArray();
        foreach (var widget in targets)
        {
            widget.MarkAsChanged();
        }
    }

    /// <summary>
    /// Sorts the widgets again and marks them changed.
    /// </summary>
    public void Refresh()
    {
        SortWidgets();
        foreach (var widget in widgets)
        {
            widget.MarkAsChanged();
        }
    }

    public static void RefreshAll()
    {
        foreach (var panel in list.ToArray())
        {
            panel.Refresh();
        }
    }

    /// <summary>
    /// Sets the clip region of a clipping panel from its lower left corner and size.
    /// </summary>
    public override void SetRect(float x, float y, float width, float height)
    {
        if (!hasClipping)
        {
            return;
        }
        baseClipRegion = new Vector4(x + width * 0.5f - mClipOffset.x, y + height * 0.5f - mClipOffset.y, width, height);
        RaiseSizeChanged();
    }

    internal void AddWidget(UIWidget widget)
    {
        if (widgets.Contains(widget))
        {
            return;
        }
        widgets.Add(widget);
        SortWidgets();
        if (OnWidgetAdded != null)
        {
            OnWidgetAdded(widget);
        }
    }

    internal void RemoveWidget(UIWidget widget)
    {
        if (widgets.Remove(widget) && OnWidgetRemoved != null)
        {
            OnWidgetRemoved(widget);
        }
    }

    internal void SortWidgets()
    {
        widgets.Sort((a, b) => a.depth.CompareTo(b.depth));
    }

    /// <summary>
    /// Anchors move the sides of the clip region; a panel that does not clip has none to move.
    /// </summary>
    protected override void OnAnchor()
    {
        if (!hasClipping)
        {
            return;
        }
        float left, bottom, right, top;
        GetEdges(out left, out bottom, out right, out top);

        left = AnchorEdge(leftAnchor, true, left);
        right = AnchorEdge(rightAnchor, true, right);
        bottom = AnchorEdge(bottomAnchor, false, bottom);
        top = AnchorEdge(topAnchor, false, top);

        baseClipRegion = new Vector4(
            (left + right) * 0.5f - mClipOffset.x,
            (bottom + top) * 0.5f - mClipOffset.y,
            right - left,
            top - bottom);
        RaiseSizeChanged();
    }

    protected override void OnEnable()
    {
        list.Add(this);
        base.OnEnable();
    }

    protected override void OnDisable()
    {
        list.Remove(this);
        base.OnDisable();
    }
}
