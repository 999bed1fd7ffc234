/*
 * Popup view bound to HeroItemDisassembleResultPopupContext; its only behaviour is reporting its
 * PopupType through the Type override.
 */
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Popups.Hero;
using Assets.Views.Base.Common;

namespace Assets.Views.Base.Popups.BuildingBonusPopups
{
  public class HeroItemDisassembleResultPopup : Popup<HeroItemDisassembleResultPopupContext>
  {
    public override PopupType Type => PopupType.HeroItemDisassembleResultPopup;
  }
}
