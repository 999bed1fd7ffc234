/*
 * Form over SenateContext, reporting FormType.SenateForm whenever Type is read.
 */
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Forms.Senate;
using Assets.Views.Base.Common;

namespace Assets.Views.Base.Forms
{
  public class SenateForm : Form<SenateContext>
  {
    public override FormType Type { get { return FormType.SenateForm; } }
  }
}
