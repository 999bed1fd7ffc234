/*
 * Lists the clan's pending join requests and its sent invitations, each sorted newest first and
 * each wrapped in a new row context. It refreshes whenever either list changes. Without an
 * alliance both lists are cleared, both counts are set to zero and the form is marked empty. The
 * decline-all button sends one command covering all requests.
 */
using System.Linq;
using Assets.Model.Base;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Alliances.Commands;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;

namespace Assets.ViewModel.Base.Forms.Clans.Invitations
{
    /// <summary>
    /// The clan's pending membership: requests from users who want to join, newest first, and the
    /// invitations the clan has sent. Rebuilt whenever either list changes.
    /// </summary>
    public class ClanInvitationsContext : FormContext<ClanInvitationsContext.State>
    {
        public readonly Collection<ClanInvitationItemContext> Requests = new Collection<ClanInvitationItemContext>();
        public readonly Collection<ClanInvitationItemContext> Invitations = new Collection<ClanInvitationItemContext>();
        public readonly IntProperty RequestsCount = new IntProperty();
        public readonly IntProperty InvitationsCount = new IntProperty();
        public readonly BoolProperty IsEmpty = new BoolProperty();

        public class State
        {
        }

        protected override void Subscribe(UserReadContext user)
        {
            Subscriber.Enable(user.Alliance.Membership.RequestsChanged);
            Subscriber.Enable(user.Alliance.Membership.InvitationsChanged);
        }

        protected override void Refresh(UserReadContext user)
        {
            if (!user.Alliance.HasAlliance)
            {
                Requests.Clear();
                Invitations.Clear();
                RequestsCount.Set(0);
                InvitationsCount.Set(0);
                IsEmpty.Set(true);
                return;
            }

            Requests.Set(user.Alliance.Membership.Requests.OrderByDescending(r => r.Date)
                .Select(r => new ClanInvitationItemContext().Set(r)).ToList());
            Invitations.Set(user.Alliance.Membership.Invitations.OrderByDescending(i => i.Date)
                .Select(i => new ClanInvitationItemContext().Set(i)).ToList());
            RequestsCount.Set(Requests.Count);
            InvitationsCount.Set(Invitations.Count);
            // Empty only when both lists are empty, so a single invitation keeps the form
            // non-empty.
            IsEmpty.Set(Requests.Count == 0 && Invitations.Count == 0);
        }

        public void OnDeclineAllClick()
        {
            // The check uses the shown Requests collection as of the last Refresh.
            if (!AppModel.IsActive || Requests.Count == 0)
                return;

            new DeclineAllAllianceRequestsCmd().Execute();
        }
    }
}
