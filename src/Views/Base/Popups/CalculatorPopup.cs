/*
 * Internal popup view bound to CalculatorPopupContext from the TDR popups namespace, reporting
 * PopupType.CalculatorPopup.
 */
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.TDR.Popups;
using Assets.Views.Base.Common;

namespace Assets.Views.Base.Popups
{
  internal class CalculatorPopup : Popup<CalculatorPopupContext>
  {
    public override PopupType Type => PopupType.CalculatorPopup;
  }
}
