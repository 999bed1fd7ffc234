/*
 * Hides and shows a widget by setting its alpha to 0 or 1, leaving the object active, and records
 * the state in GentlyDisabled.
 */
using UnityEngine;

using Assets.ViewModel.Base.Common.Navigation;

namespace Assets.Views.Controls.MainScene.Navigation
{
    [RequireComponent(typeof(UIWidget))]
    public class UIWidgetGentlyDisabler : MonoBehaviour, IGentlyDisabler
    {
        public bool GentlyDisabled
        {
            get; private set;
        }

        private UIWidget _rect;
        private UIWidget Rect { get { return _rect ?? (_rect = GetComponent<UIWidget>()); } }

        public void EnableGently()
        {
            GentlyDisabled = false;
            Rect.alpha = 1f;
            // Only enabling refreshes the panels found on this object and its active children;
            // disabling just zeroes the alpha.
            var panels = GetComponentsInChildren<UIPanel>();
            foreach (var panel in panels)
            {
                panel.Refresh();
            }
        }

        public void DisableGently()
        {
            GentlyDisabled = true;
            Rect.alpha = 0f;
        }
    }
}
