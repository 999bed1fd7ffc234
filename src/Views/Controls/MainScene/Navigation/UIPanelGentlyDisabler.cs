/*
 * Hides and shows an NGUI panel by setting its alpha to 0 or 1 rather than deactivating it, and
 * records the state in GentlyDisabled. The panel is looked up on first use and then cached.
 */
using UnityEngine;

using Assets.ViewModel.Base.Common.Navigation;

namespace Assets.Views.Controls.MainScene.Navigation
{
    [RequireComponent(typeof(UIPanel))]
    public class UIPanelGentlyDisabler : MonoBehaviour, IGentlyDisabler
    {
        public bool GentlyDisabled
        {
            get; private set;
        }

        private UIPanel _panel;
        private UIPanel Panel { get { return _panel ?? (_panel = GetComponent<UIPanel>()); } }

        public void EnableGently()
        {
            GentlyDisabled = false;
            Panel.alpha = 1f;
        }

        public void DisableGently()
        {
            GentlyDisabled = true;
            Panel.alpha = 0f;
        }
    }
}
