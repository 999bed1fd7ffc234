/*
 * Form view over DailyQuestsContext, returning FormType.DailyQuestsForm whenever Type is read.
 */
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Forms.DailyQuests;
using Assets.Views.Base.Common;

namespace Assets.Views.Base.Forms
{
  public class DailyQuestsForm : Form<DailyQuestsContext>
  {
    public override FormType Type { get { return FormType.DailyQuestsForm; } }
  }
}
