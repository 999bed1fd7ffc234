/*
 * Turns an alliance rating row into a pending-invitation row or a section header. SetIvitation
 * fills the base row through Set with the invitation's alliance id, then stores the invitation,
 * its list index and the inviter's name. Removing an invitation is passed to the owner through
 * OnRemoveInvitationClick. Accepting sends a command directly unless the caller turned acceptance
 * off.
 */
using Assets.Model.Base;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Alliances.Commands;
using Assets.Model.Base.Gameplay.Alliances.Data;
using Assets.Model.Base.Gameplay.Locations.Notes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Forms.Rating;
using System;

namespace Assets.ViewModel.Base.Forms.Embassy
{
    public class AllaincesListItemContext : RatingItemContext
    {
        public readonly IntProperty Id = new IntProperty();
        public readonly Property<UserAllianceInvitation> Invitation = new Property<UserAllianceInvitation>();
        public readonly StringProperty InviterName = new StringProperty();
        public readonly StringProperty HeaderText = new StringProperty();
        public readonly BoolProperty ShowHeader = new BoolProperty();
        public readonly BoolProperty IsInvitation = new BoolProperty(); 

        public Action<int, UserAllianceInvitation> OnRemoveInvitationClick; 

        private bool _canAccept; 

        /// <summary>
        /// A null user or invitation leaves the row unchanged. Passing false for canAcceptInvate
        /// makes OnAcceptInvite show a message instead of joining.
        /// </summary>
        public void SetIvitation(UserReadContext user, UserAllianceInvitation invitation, int index, bool canAcceptInvate = true)
        {
            if (user == null || invitation == null)
            {
                return;
            }
            _canAccept = canAcceptInvate; 
            Set(user, invitation.AllianceId);
            IsInvitation.Set(true);
            Id.Set(index);

            Invitation.Set(invitation);
            // InviterName is set only when a user note exists for the inviter; otherwise it keeps
            // its earlier text.
            var inviterNote = AppModel.UserNotes[invitation.InviterUserId];
            if (inviterNote != null)
            {
                InviterName.Set(inviterNote.UserName);
            }
        }

        public void SetHeader(string header)
        {
            ShowHeader.Set(true);
            HeaderText.Set(header);
        }

        /// <summary>
        /// Passes the row index and the invitation to the owner's handler, and does nothing when no
        /// handler is attached.
        /// </summary>
        public void OnRemoveInvite()
        {
            if (OnRemoveInvitationClick != null)
            {
                OnRemoveInvitationClick(Id.Value, Invitation.Value);
            }
        }

        public void OnAcceptInvite()
        {
            if (_canAccept)
            {
                // AllianceId comes from the base row and was filled by the Set call in
                // SetIvitation.
                new AcceptAllianceInvitationCmd(AllianceId).Execute(); 
            }
            else
            {
                AppViewModel.Dialogs.OpenMessageBox(Model.Base.Common.Localization.Localizer.Instance.Localize("forms-embassy-alliance-joinNewAllianceOfOld"));
            }
        }

        public void IsCurrentUserAllianse(bool curAlliance)
        {
            CurrentUserAlliance.Set(curAlliance);
        }
    }
}
