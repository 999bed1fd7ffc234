/*
 * Popup view bound to CapacityAlertPopupContext that only reports PopupType.CapacityAlertPopup
 * through its Type override.
 */
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Popups;
using Assets.Views.Base.Common;

namespace Assets.Views.Popups
{
  public class CapacityAlertPopup : Popup<CapacityAlertPopupContext>
  {
    public override PopupType Type => PopupType.CapacityAlertPopup;
  }
}
