/*
 * Presents QuestDetailsContext as a form, whose Type override yields FormType.QuestDetailsForm.
 */
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Forms.Quests;
using Assets.Views.Base.Common;

namespace Assets.Views.Base.Forms
{
  public class QuestDetailsForm : Form<QuestDetailsContext>
  {
    public override FormType Type { get { return FormType.QuestDetailsForm; } }
  }
}
