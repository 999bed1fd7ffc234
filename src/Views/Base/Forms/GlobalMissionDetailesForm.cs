/*
 * Presents GlobalMissionDetailesContext as a form, identified by
 * FormType.GlobalMissionDetailesForm through its Type override.
 */
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Forms.GlobalMission;
using Assets.Views.Base.Common;

namespace Assets.Views.Base.Forms
{
  public class GlobalMissionDetailesForm : Form<GlobalMissionDetailesContext>
  {
    public override FormType Type { get { return FormType.GlobalMissionDetailesForm; } }
  }
}
