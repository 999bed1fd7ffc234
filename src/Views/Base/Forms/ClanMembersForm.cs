/*
 * Connects ClanMembersFormContext to a form and overrides Type to return FormType.ClanMembersForm,
 * its only declared member.
 */
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Forms.Clans;
using Assets.Views.Base.Common;
using JetBrains.Annotations;

namespace Assets.Views.Base.Forms
{
  public class ClanMembersForm : Form<ClanMembersFormContext>
  {
    #region [Properties]

    public override FormType Type { get { return FormType.ClanMembersForm; } }

    #endregion
  }
}
