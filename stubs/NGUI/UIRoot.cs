// Stand-in for the NGUI interface kit: UIRoot, the top of an interface tree, which fixes the
// interface's size in its own units.
using System.Collections.Generic;
using UnityEngine;

public class UIRoot : MonoBehaviour
{
    /// <summary>
    /// Every enabled root.
    /// </summary>
    public static List<UIRoot> list = new List<UIRoot>();

    public int manualWidth = 1280;

    public int manualHeight = 720;

    public int maximumHeight = 1536;

    /// <summary>
    /// The interface's height in its own units: the manual height, whatever the screen.
    /// </summary>
    public int activeHeight
    {
        get { return manualHeight; }
    }

    /// <summary>
    /// Interface units per screen pixel.
    /// </summary>
    internal float pixelSizeAdjustment
    {
        get { return Screen.height > 0 ? (float)activeHeight / Screen.height : 1f; }
    }

    /// <summary>
    /// Interface units per screen pixel under the root of the object; 1 without a root.
    /// </summary>
    public static float GetPixelSizeAdjustment(GameObject go)
    {
        UIRoot root = NGUITools.FindInParents<UIRoot>(go);
        return root != null ? root.pixelSizeAdjustment : 1f;
    }

    protected void OnEnable()
    {
        list.Add(this);
    }

    protected void OnDisable()
    {
        list.Remove(this);
    }
}
