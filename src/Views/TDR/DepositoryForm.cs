/*
 * Form typed to DepositoryContext, reporting FormType.DepositoryForm through the Type override.
 */
using Assets.Views.Base.Common;
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Forms.Depository;

namespace Assets.Views.TDR
{
  public class DepositoryForm : Form<DepositoryContext>
  {
    public override FormType Type { get { return FormType.DepositoryForm; } }
  }

}
