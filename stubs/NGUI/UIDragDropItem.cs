// Stand-in for the NGUI interface kit: UIDragDropItem, an object that can be dragged and dropped
// on another; its drag start and drop are the points subclasses hook into.
using UnityEngine;

public class UIDragDropItem : MonoBehaviour
{
    protected Transform mTrans;

    protected bool mDragging;

    protected void Awake()
    {
        mTrans = transform;
    }

    protected void OnDragStart()
    {
        OnDragDropStart();
    }

    protected void OnDragEnd()
    {
        OnDragDropRelease(UICamera.hoveredObject);
    }

    protected virtual void OnDragDropStart()
    {
        mDragging = true;
    }

    /// <summary>
    /// The item has been dropped on surface (null when on nothing).
    /// </summary>
    protected virtual void OnDragDropRelease(GameObject surface)
    {
        mDragging = false;
    }
}
