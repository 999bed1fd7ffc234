/*
 * Form typed to QuestsContextTdr, returning FormType.QuestForm from its Type property.
 */
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Forms.Quests;
using Assets.Views.Base.Common;

namespace Assets.Views.Base.Forms
{
  public class QuestForm : Form<QuestsContextTdr>
  {
    public override FormType Type { get { return FormType.QuestForm; } }
  }
}
