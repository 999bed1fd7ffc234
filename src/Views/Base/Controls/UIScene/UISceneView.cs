/*
 * Binds the scene manager's UI scene context to this view and, each frame, turns Escape or Menu
 * into a back action: it steps to the previous form when a form chain is open, or else, with no
 * alert popup open, shows an exit prompt that quits on Yes.
 */
using Assets.Model.Base.Common.Localization;
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Forms;
using Assets.ViewModel.Base.Popups;
using Assets.Views.Base.Common;
using Assets.Views.Base.Wizard2.UI;
using UnityEngine;

namespace Assets.Views.Base.Controls.UIScene
{
  public sealed class UISceneView : BaseView // UISceneContext
  {
    #region [Methods]

    protected override void Awake()
    {
      // Set ahead of base.Awake, so the context is already assigned when the base Awake runs.
      Context = AppViewModel.SceneManager.UiSceneContext;

      base.Awake();
    }

    private void Update()
    {
      ProcessBackButton();
    }

    private static void ProcessBackButton()
    {
      // Key presses are ignored while WizardPopup.IsAlive() is true.
      if (!Input.GetKeyDown(KeyCode.Escape) && !Input.GetKeyDown(KeyCode.Menu) || WizardPopup.IsAlive()) return;

      if (AppViewModel.Forms.FormsChainOpened.Value)
      {
        AppViewModel.Forms.OpenPrevious();
      }
      else if (AppViewModel.Alerts.OpenedPopupType == null)
      {
        AppViewModel.Dialogs.OpenMessageBox(Localizer.Instance.Localize("popup-exitGameConfirmation"), DialogResult.Yes | DialogResult.No, true, result =>
        {
          if (result == DialogResult.Yes) Application.Quit();
        });
      }
    }

    #endregion
  }
}
