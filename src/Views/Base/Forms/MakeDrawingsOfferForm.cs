/*
 * Internal form over MakeDrawingsOfferContext, visible only within its assembly, reporting
 * FormType.MakeDrawingsOfferForm from Type.
 */
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Forms.TradeGateway;
using Assets.Views.Base.Common;
using UnityEngine;

namespace Assets.Views.Base.Forms
{
  internal class MakeDrawingsOfferForm : Form<MakeDrawingsOfferContext>
  {
    public override FormType Type { get { return FormType.MakeDrawingsOfferForm; } }
  }
}
