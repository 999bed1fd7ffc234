/*
 * Form over HelpInfoContext, identified by FormType.HelpItemForm through its Type getter.
 */
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Forms.Help;
using Assets.Views.Base.Common;


namespace Assets.Views.Base.Forms
{
  public class HelpItemInfoForm : Form<HelpInfoContext>
  {
    public override FormType Type { get { return FormType.HelpItemForm; } }
  
  }
}
