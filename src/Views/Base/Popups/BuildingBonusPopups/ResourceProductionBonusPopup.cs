/*
 * Bonus popup view over BonusesPopupContext whose Type override returns
 * PopupType.ResourceProductionBonusPopup and adds nothing more.
 */
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Popups;
using Assets.Views.Base.Common;

namespace Assets.Views.Base.Popups.BuildingBonusPopups
{
  public class ResourceProductionBonusPopup : Popup<BonusesPopupContext>
  {
    public override PopupType Type => PopupType.ResourceProductionBonusPopup;
  }
}
