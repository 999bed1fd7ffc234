/*
 * Form typed to ClanEmittersFormContext that declares only a Type getter yielding
 * FormType.ClanEmittersForm.
 */
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Forms.Clans;
using Assets.Views.Base.Common;

namespace Assets.Views.Base.Forms
{
  public class ClanEmittersForm : Form<ClanEmittersFormContext>
  {
    public override FormType Type { get { return FormType.ClanEmittersForm; } }
  }
}
