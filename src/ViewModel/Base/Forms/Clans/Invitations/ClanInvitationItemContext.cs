/*
 * Holds either a join request or an invitation the clan sent, never both: each Set clears the
 * other field, and IsRequest tells the view which one it is. The click handlers pick the alliance
 * command from what is held. IsExecuting is raised when a command starts and lowered when it
 * finishes, and while it is raised further clicks are ignored.
 */
using System;
using Assets.Model.Base;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Gameplay.Alliances.Commands;
using Assets.Model.Base.Gameplay.Alliances.Data;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Controls;

namespace Assets.ViewModel.Base.Forms.Clans.Invitations
{
    /// <summary>
    /// One row of the clan invitations form: a user's request to join, which can be accepted or
    /// declined, or an invitation the clan sent, which can be cancelled.
    /// </summary>
    public class ClanInvitationItemContext : SimpleContext
    {
        public readonly UserNoteContext User = new UserNoteContext();
        public readonly StringProperty Date = new StringProperty();
        public readonly BoolProperty IsRequest = new BoolProperty();
        public readonly BoolProperty IsExecuting = new BoolProperty();

        private AllianceRequest _request;
        private AllianceInvitation _invitation;

        public ClanInvitationItemContext Set(AllianceRequest request)
        {
            _request = request;
            _invitation = null;
            IsRequest.Set(true);
            SetUser(request.UserId, request.Date);
            return this;
        }

        public ClanInvitationItemContext Set(AllianceInvitation invitation)
        {
            _request = null;
            _invitation = invitation;
            IsRequest.Set(false);
            SetUser(invitation.UserId, invitation.Date);
            return this;
        }

        public void OnAcceptClick()
        {
            // Accepting applies only to a request; on a row holding an invitation this does
            // nothing.
            if (_request == null || IsExecuting.Value || !AppModel.IsActive)
                return;

            new AcceptAllianceRequestCmd(_request)
                .IfStarting(cmd => IsExecuting.Set(true))
                .IfFinished(cmd => IsExecuting.Set(false))
                .Execute();
        }

        public void OnDeclineClick()
        {
            if (IsExecuting.Value || !AppModel.IsActive)
                return;

            // Declines a held request, cancels a held invitation, and does nothing when the row
            // holds neither.
            if (_request != null)
            {
                new DeclineAllianceRequestCmd(_request)
                    .IfStarting(cmd => IsExecuting.Set(true))
                    .IfFinished(cmd => IsExecuting.Set(false))
                    .Execute();
            }
            else if (_invitation != null)
            {
                new CancelAllianceInvitationCmd(_invitation)
                    .IfStarting(cmd => IsExecuting.Set(true))
                    .IfFinished(cmd => IsExecuting.Set(false))
                    .Execute();
            }
        }

        private void SetUser(long userId, DateTime date)
        {
            User.Set(userId);
            // The date is shown as a local date string through the localizer.
            Date.Set(Localizer.GetLocalDateString(date));
        }
    }
}
