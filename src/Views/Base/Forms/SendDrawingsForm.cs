/*
 * Presents SendDrawingsFormContext as a form, identified by FormType.SendDrawingsForm through its
 * Type property.
 */
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Forms.TradeGateway;
using Assets.Views.Base.Common;

namespace Assets.Views.Base.Forms
{
  public class SendDrawingsForm : Form<SendDrawingsFormContext>
  {
    public override FormType Type { get { return FormType.SendDrawingsForm; } }
  }
}
