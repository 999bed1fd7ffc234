/*
 * Switches the navigation camera on or off on request, but only while this object is itself
 * active. GentlyDisabled always records the latest request, even when the camera is left
 * untouched.
 */
using Assets.ViewModel.Base.Common.Navigation;
using UnityEngine;

namespace Assets.Views.Base.Controls.MainScene.Navigation
{
    public sealed class NavigationPanelGentlyDisabler : MonoBehaviour, IGentlyDisabler
    {
        public Camera NavigationCamera;

        public bool GentlyDisabled { get; private set; }

        public void EnableGently()
        {
            GentlyDisabled = false;
            if (!gameObject.activeSelf) return;

            NavigationCamera.gameObject.SetActive(true);
        }

        public void DisableGently()
        {
            GentlyDisabled = true;
            if (!gameObject.activeSelf) return;

            NavigationCamera.gameObject.SetActive(false);
        }
    }
}
