/*
 * Each time the object is enabled, anchors the assigned widget to the nearest UIScrollView above
 * it and updates the anchors at once. The scroll view is searched for once and reused afterwards.
 */
using UnityEngine;

namespace Assets.Views.Controls.Bindings
{
    public class MissionChestClickerBinding : MonoBehaviour
    {
        #region fields

        private UIScrollView _anchorsTarget;

        public UIWidget CurrentWidget;

        #endregion

        #region unity methods

        protected void OnEnable()
        {
            if (CurrentWidget == null) return;

            if (_anchorsTarget == null)
            {
                _anchorsTarget = NGUITools.FindInParents<UIScrollView>(gameObject);
                CurrentWidget.SetAnchor(_anchorsTarget.gameObject);
            }
            else
                CurrentWidget.SetAnchor(_anchorsTarget.gameObject);

            // Applies the new anchors immediately rather than on the widget's next update.
            CurrentWidget.UpdateAnchors();
        }

        protected void OnDestroy()
        {
            _anchorsTarget = null;
        }

        #endregion
    }
}
