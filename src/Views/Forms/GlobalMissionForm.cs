/*
 * Form typed to GlobalMissionContext, identified as FormType.GlobalMissionForm by its Type getter.
 */
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Forms.GlobalMission;
using Assets.Views.Base.Common;

namespace Assets.Views.Forms
{
  public class GlobalMissionForm : Form<GlobalMissionContext>
  {
    public override FormType Type { get { return FormType.GlobalMissionForm; } }
  }
}
