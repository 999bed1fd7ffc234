/*
 * Extends ScaleModifier so the computed scale also goes to a list of extra widgets, and a size
 * change of any of those widgets triggers a refresh.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Assets.Views.Controls
{
    public class MultiScaleModifier : ScaleModifier
    {
        public List<UIRect> DependentWidgets;

        protected override void Subscribe()
        {
            base.Subscribe();
            // Null entries are skipped, but the list itself must exist, since Where throws on a
            // null source.
            foreach (var widget in DependentWidgets.Where(widget => widget != null))
            {
                widget.OnSizeChanged += Refresh;
            }
        }

        protected override void Refresh()
        {
            base.Refresh();
            // Without a Target no scale is computed, so the dependent widgets are left as they are.
            if (Target == null)
                return;
            foreach (var widget in DependentWidgets.Where(widget => widget != null))
            {
                widget.transform.localScale = new Vector3(ScaleValue, ScaleValue, 1f);
            }
        }
    }
}
