/*
 * Shares BonusesPopupContext with the bonus popups above; only its Type override,
 * OneColumnBonusStaticTablePopup, sets it apart.
 */
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Popups;
using Assets.Views.Base.Common;

namespace Assets.Views.Base.Popups.BuildingBonusPopups
{
  public class OneColumnBonusStaticTablePopup : Popup<BonusesPopupContext>
  {
    public override PopupType Type => PopupType.OneColumnBonusStaticTablePopup;
  }
}
