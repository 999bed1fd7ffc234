/*
 * Form typed to GlobalMissionRatingDetailesContext; Type yields
 * FormType.GlobalMissionRatingDetailesForm and nothing else is declared.
 */
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Forms.GlobalMission;
using Assets.Views.Base.Common;

namespace Assets.Views.Base.Forms
{
  public class GlobalMissionRatingDetailesForm : Form<GlobalMissionRatingDetailesContext>
  {
    public override FormType Type { get { return FormType.GlobalMissionRatingDetailesForm; } }
  }
}
