/*
 * Form typed to BioreactorImmediateContext, reporting FormType.BioreactorImmediateForm from its
 * Type property and adding nothing else.
 */
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Forms.Bioreactor;
using Assets.Views.Base.Common;

namespace Assets.Views.Base.Forms
{
  public class BioreactorImmediateForm : Form<BioreactorImmediateContext>
  {
    public override FormType Type { get { return FormType.BioreactorImmediateForm; } }
  }
}
