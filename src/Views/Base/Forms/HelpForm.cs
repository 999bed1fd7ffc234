/*
 * Form view over HelpContext, reporting FormType.HelpForm from its Type override.
 */
using Assets.ViewModel.Base;
using Assets.Views.Base.Common;
using Assets.ViewModel.Base.Forms.Help;


namespace Assets.Views.Base.Forms
{
  public class HelpForm : Form<HelpContext>
  {
    public override FormType Type { get { return FormType.HelpForm; } }
  }
}
