/*
 * Popup view over BonusesPopupContext whose only behaviour is reporting
 * PopupType.OneColumnBonusPopup through Type.
 */
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Popups;
using Assets.Views.Base.Common;

namespace Assets.Views.Base.Popups.BuildingBonusPopups
{
  public class OneColumnBonusPopup : Popup<BonusesPopupContext>
  {
    public override PopupType Type => PopupType.OneColumnBonusPopup;
  }
}
