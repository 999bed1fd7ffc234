/*
 * Each frame, a press of Escape or the menu key opens an exit confirmation dialog, and the
 * application quits only when the player answers Yes; any other answer leaves play running.
 */
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Gameplay.Users.Data;
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Popups;
using UnityEngine;

namespace Assets.Views.Base.Common.Buttons
{
    public class BackButtonLogic : MonoBehaviour
    {
        protected void Update()
        {
            if (!Input.GetKeyDown(KeyCode.Escape) && !Input.GetKeyDown(KeyCode.Menu))
                return;

            AppViewModel.Dialogs.OpenMessageBox(Localizer.Instance.Localize("popup-exitGameConfirmation"), DialogResult.Yes | DialogResult.No, true,
                result =>
                {
                    if (result != DialogResult.Yes)
                        return;

                    Application.Quit();
                }, null, true);
        }
    }
}
