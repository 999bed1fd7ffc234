// Stand-in for the NGUI interface kit: NGUIMath, the geometry helpers of widgets and panels.
using UnityEngine;

public static class NGUIMath
{
    /// <summary>
    /// Clamps an index into 0..max-1.
    /// </summary>
    public static int ClampIndex(int val, int max)
    {
        return (val < 0) ? 0 : (val < max ? val : max - 1);
    }

    /// <summary>
    /// Turns a pixel rectangle of a texture (origin at the top left) into texture coordinates
    /// (0..1, origin at the bottom left).
    /// </summary>
    public static Rect ConvertToTexCoords(Rect rect, int width, int height)
    {
        Rect final = rect;
        if (width != 0 && height != 0)
        {
            final.xMin = rect.xMin / width;
            final.xMax = rect.xMax / width;
            final.yMin = 1f - rect.yMax / height;
            final.yMax = 1f - rect.yMin / height;
        }
        return final;
    }

    /// <summary>
    /// Where the pivot sits in the widget: x 0 left, 0.5 centre, 1 right; y 0 bottom, 0.5 centre,
    /// 1 top.
    /// </summary>
    public static Vector2 GetPivotOffset(UIWidget.Pivot pv)
    {
        Vector2 v = Vector2.zero;

        if (pv == UIWidget.Pivot.Top || pv == UIWidget.Pivot.Center || pv == UIWidget.Pivot.Bottom) v.x = 0.5f;
        else if (pv == UIWidget.Pivot.TopRight || pv == UIWidget.Pivot.Right || pv == UIWidget.Pivot.BottomRight) v.x = 1f;

        if (pv == UIWidget.Pivot.Left || pv == UIWidget.Pivot.Center || pv == UIWidget.Pivot.Right) v.y = 0.5f;
        else if (pv == UIWidget.Pivot.TopLeft || pv == UIWidget.Pivot.Top || pv == UIWidget.Pivot.TopRight) v.y = 1f;

        return v;
    }

    /// <summary>
    /// The box around the active widgets under content, in the space of relativeTo; an empty box
    /// at the origin when there are none.
    /// </summary>
    internal static Bounds CalculateRelativeWidgetBounds(Transform relativeTo, Transform content)
    {
        bool any = false;
        Vector3 min = Vector3.zero;
        Vector3 max = Vector3.zero;

        foreach (var widget in content.GetComponentsInChildren<UIWidget>())
        {
            if (!widget.enabled)
            {
                continue;
            }
            foreach (var corner in widget.worldCorners)
            {
                Vector3 v = relativeTo != null ? relativeTo.InverseTransformPoint(corner) : corner;
                if (!any)
                {
                    min = max = v;
                    any = true;
                }
                else
                {
                    min = Vector3.Min(min, v);
                    max = Vector3.Max(max, v);
                }
            }
        }

        var bounds = new Bounds(min, Vector3.zero);
        bounds.Encapsulate(max);
        return bounds;
    }

    /// <summary>
    /// The offset that moves the content rectangle onto the area: content smaller than the area
    /// is brought inside it, larger content is moved so that it leaves no gap at either edge.
    /// </summary>
    internal static Vector2 ConstrainRect(Vector2 minRect, Vector2 maxRect, Vector2 minArea, Vector2 maxArea)
    {
        return new Vector2(
            ConstrainAxis(minRect.x, maxRect.x, minArea.x, maxArea.x),
            ConstrainAxis(minRect.y, maxRect.y, minArea.y, maxArea.y));
    }

    private static float ConstrainAxis(float contentMin, float contentMax, float areaMin, float areaMax)
    {
        if (contentMax - contentMin > areaMax - areaMin)
        {
            if (contentMin > areaMin) return areaMin - contentMin;
            if (contentMax < areaMax) return areaMax - contentMax;
        }
        else
        {
            if (contentMin < areaMin) return areaMin - contentMin;
            if (contentMax > areaMax) return areaMax - contentMax;
        }
        return 0f;
    }
}
