/*
 * Form typed to SendAntigenContext; the overridden Type property returns the constant
 * FormType.SendAntigenForm.
 */
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Forms.Emitters;
using Assets.Views.Base.Common;
using JetBrains.Annotations;

namespace Assets.Views.Base.Forms
{
  public class SendAntigenForm : Form<SendAntigenContext>
  {
    public override FormType Type
    {
      get { return FormType.SendAntigenForm; }
    }
  }
}
