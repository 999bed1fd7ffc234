/*
 * Resets one rect's anchors on each bound change; if none is assigned, OnStart takes the UIRect on
 * this same object, and a missing rect is ignored.
 */
using Assets.Views.Base.Common.BindingListeners;
using UnityEngine;

namespace Assets.Views.Common.BindingListeners
{
    public class WidgetResetListener : BaseBindingListener
    {
        public UIRect TargetRect;

        protected override void OnStart()
        {
            if (!TargetRect)
                TargetRect = GetComponent<UIRect>();
        }

        protected override void OnChange()
        {
            if (TargetRect)
                TargetRect.ResetAnchors();
        }
    }
}
