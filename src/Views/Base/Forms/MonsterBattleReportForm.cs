/*
 * Presents MonsterBattleContext as a form and returns FormType.MonsterBattleReportForm each time
 * its Type property is read.
 */
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Forms.Advisers;
using Assets.Views.Base.Common;

namespace Assets.Views.Base.Forms
{
  public class MonsterBattleReportForm : Form<MonsterBattleContext>
  {
    public override FormType Type 
    { 
      get 
      {
        return FormType.MonsterBattleReportForm; 
      } 
    }
  }
}
