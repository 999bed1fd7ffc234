/*
 * Popup view bound to BuyWorkerPopupContext that only reports PopupType.BuyWorkerPopup through
 * Type.
 */
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Popups;
using Assets.Views.Base.Common;

namespace Assets.Views.Base.Popups
{
  public class BuyWorkerPopup : Popup<BuyWorkerPopupContext>
  {
    public override PopupType Type => PopupType.BuyWorkerPopup;
  }
}
