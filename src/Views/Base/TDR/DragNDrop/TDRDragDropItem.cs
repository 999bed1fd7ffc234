/*
 * Extends the drag-drop item with optional callbacks. On release it runs the base handling, resets
 * mTrans's local position to zero, then invokes OnDragEndEvent. On start it runs the base
 * handling, then invokes OnDragStartEvent. A null callback is skipped.
 */
using System;
using UnityEngine;

namespace Assets.Views.Base.TDR.DragNDrop
{
  public class TDRDragDropItem : UIDragDropItem
  {
    protected override void OnDragDropRelease(GameObject surface)
    {
      base.OnDragDropRelease(surface);
      var zeroPosition = new Vector3(0, 0, 0);
      mTrans.localPosition = zeroPosition;
      if (OnDragEndEvent != null)
      {
        OnDragEndEvent();
      }
    }

    protected override void OnDragDropStart()
    {
      base.OnDragDropStart();
      if (OnDragStartEvent != null)
      {
        OnDragStartEvent();
      }
    }

    public Action OnDragStartEvent;
    public Action OnDragEndEvent;
  }
}
