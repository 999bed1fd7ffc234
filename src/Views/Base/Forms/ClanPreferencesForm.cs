/*
 * Form over ClanPreferencesContext whose fixed type identifier, returned by Type, is
 * FormType.ClanPreferencesForm.
 */
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Forms.Clans.MyClan;
using Assets.Views.Base.Common;

namespace Assets.Views.Base.Forms
{
  public class ClanPreferencesForm : Form<ClanPreferencesContext>
  {
    public override FormType Type { get { return FormType.ClanPreferencesForm; } }
  }
}
