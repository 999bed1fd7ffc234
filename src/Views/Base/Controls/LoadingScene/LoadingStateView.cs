/*
 * Initializes LoadingStateContext in Start. On any frame where Escape or the Menu key is pressed,
 * it cancels the alert popup that is currently open.
 */
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Common;
using Assets.Views.Base.Common;
using UnityEngine;

namespace Assets.Views.Base.Controls.LoadingScene
{
    public class LoadingStateView : BaseView<LoadingStateContext>
    {
        protected void Start()
        {
            Context.Init();
        }

        protected void Update()
        {
            if (!UnityEngine.Input.GetKeyDown(KeyCode.Escape) && !UnityEngine.Input.GetKeyDown(KeyCode.Menu))
            {
                return;
            }
            var popupType = AppViewModel.Alerts.OpenedPopupType;
            // A null type means no popup is open, so the key press is ignored.
            if (popupType != null)
            {
                AppViewModel.Alerts.TryCancel(popupType.Value);
            }
        }
    }
}
