/*
 * Form view for MakeResourcesOfferContext; the Type override always hands back
 * FormType.MakeResourcesOfferForm.
 */
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Forms.TradeGateway;
using Assets.Views.Base.Common;

namespace Assets.Views.Base.Forms
{
  public class MakeResourcesOfferForm : Form<MakeResourcesOfferContext>
  {
    public override FormType Type { get { return FormType.MakeResourcesOfferForm; } }
  }
}
