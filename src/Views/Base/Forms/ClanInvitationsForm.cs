/*
 * Form view for ClanInvitationsContext; the overridden Type property returns
 * FormType.ClanInvitationsForm unconditionally.
 */
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Forms.Clans.Invitations;
using Assets.Views.Base.Common;

namespace Assets.Views.Base.Forms
{
  public class ClanInvitationsForm : Form<ClanInvitationsContext>
  {
    public override FormType Type { get { return FormType.ClanInvitationsForm; } }
  }
}
