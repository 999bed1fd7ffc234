/*
 * Couples SendResourcesFormContext with a form view whose Type always yields
 * FormType.SendResourcesForm, its only declared member.
 */
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Forms.TradeGateway;
using Assets.Views.Base.Common;
using UnityEngine;

namespace Assets.Views.Base.Forms
{
  public class SendResourcesForm : Form<SendResourcesFormContext>
  {
    public override FormType Type { get { return FormType.SendResourcesForm; } }
  }
}
