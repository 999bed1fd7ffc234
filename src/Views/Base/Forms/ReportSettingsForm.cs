/*
 * Binds ReportsSettingsContext to a form identified by FormType.ReportSettingsForm via the Type
 * override.
 */
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Forms.ReportSettings;
using Assets.Views.Base.Common;

namespace Assets.Views.Base.Forms
{
  public class ReportSettingsForm : Form<ReportsSettingsContext>
  {
    public override FormType Type { get { return FormType.ReportSettingsForm; } }
  }
}
