/*
 * Form typed to MailFormContext, declaring only a Type property that returns FormType.MailForm.
 */
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Forms.Mail;
using Assets.Views.Base.Common;

namespace Assets.Views.Base.Forms
{
  public class MailForm : Form<MailFormContext>
  {
    #region [Properties]

    public override FormType Type { get { return FormType.MailForm; } }

    #endregion
  }
}
