/*
 * Bonus popup view over BonusesPopupContext, set apart only by returning
 * PopupType.TwoColumnBonusPopup from Type.
 */
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Popups;
using Assets.Views.Base.Common;

namespace Assets.Views.Base.Popups.BuildingBonusPopups
{
  public class TwoColumnBonusPopup : Popup<BonusesPopupContext>
  {
    public override PopupType Type => PopupType.TwoColumnBonusPopup;
  }
}
