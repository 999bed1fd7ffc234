/*
 * Couples EmitterInfoContext with a form view; the Type override always returns
 * FormType.EmitterInfoForm.
 */
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Forms.Emitters;
using Assets.Views.Base.Common;
using JetBrains.Annotations;

namespace Assets.Views.Base.Forms
{
  public class EmitterInfoForm : Form<EmitterInfoContext>
  {
    public override FormType Type
    {
      get { return FormType.EmitterInfoForm; }
    }
  }
}
