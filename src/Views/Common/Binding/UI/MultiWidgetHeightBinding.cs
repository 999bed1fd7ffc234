/*
 * Keeps a widget's width at its current local size and sets only its height from the size
 * MultiWidgetSizeBinding selects. Both values are truncated to int, so a chosen size of (300,
 * 48.7) sets the height to 48.
 */
using System;
using UnityEngine;

namespace Assets.Views.Common.Binding.UI
{
    [AddComponentMenu("Braredex/Bindings/Multi Widget Height Binding"), Obsolete("Not used", true)]
    public class MultiWidgetHeightBinding : MultiWidgetSizeBinding
    {
        protected override void SetWidgetSize(Vector2 size)
        {
            if (this.WidgetReceiver == null)
            {
                return;
            }
            this.WidgetReceiver.width = (int) this.WidgetReceiver.localSize.x;
            this.WidgetReceiver.height = (int) size.y;
        }
    }
}
