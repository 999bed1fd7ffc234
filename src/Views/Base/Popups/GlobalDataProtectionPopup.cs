/*
 * Popup view over GlobalDataProtectionPopupContext; besides reporting its PopupType, it is the
 * only popup here that overrides IsModal, returning true.
 */
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Popups;
using Assets.Views.Base.Common;

namespace Assets.Views.Base.Popups
{
  public class GlobalDataProtectionPopup : Popup<GlobalDataProtectionPopupContext>
  {
    public override PopupType Type => PopupType.GlobalDataProtectionPopup;

    public override bool IsModal => true;
  }
}
