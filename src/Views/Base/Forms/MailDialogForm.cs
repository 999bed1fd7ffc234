/*
 * Binds MailDialogFormContext to a form; the overridden Type returns FormType.MailDialogForm on
 * every read.
 */
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Forms.Mail;
using Assets.Views.Base.Common;

namespace Assets.Views.Base.Forms
{
  public class MailDialogForm : Form<MailDialogFormContext>
  {
    #region [Properties]

    public override FormType Type { get { return FormType.MailDialogForm; } }

    #endregion
  }
}
