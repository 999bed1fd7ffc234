/*
 * Form over BankContext whose Type override returns FormType.BankFormTDR.
 */
using Assets.Views.Base.Common;
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Forms.Bank;

namespace Assets.Views.TDR
{
  public class BankFormTDR : Form<BankContext>
  {
    public override FormType Type { get { return FormType.BankFormTDR; } }
  }

}
