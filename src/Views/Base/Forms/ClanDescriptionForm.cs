/*
 * Couples ClanDescriptionFormContext with a form view and reports FormType.ClanDescriptionForm as
 * its type.
 */
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Forms.Clans;
using Assets.Views.Base.Common;

namespace Assets.Views.Base.Forms
{
  public class ClanDescriptionForm : Form<ClanDescriptionFormContext>
  {
    #region [Properties]

    public override FormType Type { get { return FormType.ClanDescriptionForm;} }

    #endregion
  }
}
