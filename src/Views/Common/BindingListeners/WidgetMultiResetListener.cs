/*
 * On each bound change, resets the anchors of every listed rect, skipping entries that Unity
 * reports as null or destroyed; a null or empty list does nothing.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Views.Base.Common.BindingListeners;
using UnityEngine;

namespace Assets.Views.Common.BindingListeners
{
    public class WidgetMultiResetListener : BaseBindingListener
    {
        public List<UIRect> TargetRects;

        protected override void OnChange()
        {
            if (TargetRects == null || TargetRects.Count <= 0)
                return;

            foreach(var rect in TargetRects.Where(rect => rect))
            {
                rect.ResetAnchors();
            }
        }
    }
}
