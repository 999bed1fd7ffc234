/*
 * Raises or lowers the NGUI depth of this widget and of all descendant widgets whenever the bound
 * boolean is applied. True adds 6 and false subtracts 6 at each level. The Obsolete attribute is
 * set to error, so any use of this type fails to compile.
 */
using Assets.Views.Base.Common.Binding.Core;
using Assets.Views.Common.Binding.UI;
using UnityEngine;

namespace Assets.Views.Controls.Bindings
{
    [AddComponentMenu("Braredex/Binding/Drop Manager Binding")]
    [System.Obsolete("Not used", true)]
    public class DropManagerBinding : NguiBooleanBinding
    {
        private int _depthDelta = 0;

        protected override void ApplyNewValue(bool newValue)
        {
            // The delta is relative, not absolute: a true followed by a false cancels out, but two
            // trues in a row raise the depth by 12.
            _depthDelta = newValue ? 6 : -6;
            UIWidget widget = GetComponent<UIWidget>();

            widget.depth += _depthDelta;
            SetDepth(widget);
        }

        private void SetDepth(UIWidget widget)
        {
            foreach (Transform child in widget.transform)
            {
                UIWidget childWidget = child.GetComponent<UIWidget>();
                // A child without a UIWidget is skipped together with its whole subtree, because
                // the recursion only continues through widgets.
                if (childWidget == null)
                {
                    continue;
                }
                childWidget.depth += _depthDelta;
                SetDepth(childWidget);
            }
        }
    }
}
