/*
 * Presents BattleResultContext as a form, identified by FormType.BattleResultReportForm through
 * its Type override.
 */
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Forms.Advisers;
using Assets.Views.Base.Common;

namespace Assets.Views.Base.Forms
{
  public class BattleResultReportForm : Form<BattleResultContext>
  {
    public override FormType Type { get { return FormType.BattleResultReportForm; } }
  }
}
