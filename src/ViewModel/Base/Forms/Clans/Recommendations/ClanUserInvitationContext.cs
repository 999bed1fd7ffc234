/*
 * Backs one row of the clan recommendations screen: one alliance shown as a received invitation,
 * an academy with openings, or a clan the user may apply to. Set fills the fixed alliance fields
 * from the cached alliance note and stores the id. Refresh then works out which of the three roles
 * applies from the user's current invitations, so State can change after Set. Each action method
 * first checks State and acts only in its matching role, then checks the user's alliance data
 * before sending its command. Every lookup goes through the stored id, so Set must have found the
 * alliance before the other members are useful.
 */
using System;
using Assets.Model.Base;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Alliances.Commands;
using Assets.Model.Base.Gameplay.Alliances.Data;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Users.Data;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Forms.Embassy.Emblem;
using Assets.ViewModel.Base.Forms.Wonder;
using Assets.ViewModel.Base.Popups;
using Assets.Model.Base.Gameplay.Users.Notes;
using Assets.Model.Base.Gameplay.Alliances.Notes;
using System.Linq;
using Assets.Model.Base.Network.GameServer;
using Assets.Model.Base.Common.Localization;
using Assets.ViewModel.Base.Forms.Embassy.EmbassyItems;

namespace Assets.ViewModel.Base.Forms.Clans.Recommendations
{
    public class ClanUserInvitationContext: RefreshableContext
    {
        /// <summary>
        /// The row's role. None is the value a row built from a search result holds until Refresh
        /// has run.
        /// </summary>
        public enum RecommendationState
        {
            None,
            Invite,
            Academy,
            Clan
        }

        /// <summary>
        /// The alliance id the row refers to. It stays unchanged until SetImpl finds the alliance
        /// note, and every later lookup and command uses it.
        /// </summary>
        private long _id;
        /// <summary>
        /// The search result the row was built from. It is null for rows built from an invitation,
        /// so for those rows Refresh never chooses Academy.
        /// </summary>
        private AllianceSearchItem _recommendation;

        public readonly Property<RecommendationState> State = new Property<RecommendationState>();
        /// <summary>
        /// Updated only while the row is in the Clan role. It is true when the user already has a
        /// pending request to this alliance.
        /// </summary>
        public readonly BoolProperty IsRequestAlreadySent = new BoolProperty();
        public readonly StringProperty ClanName = new StringProperty();
        public readonly StringProperty InviterName = new StringProperty();
        public readonly StringProperty ControlledArea = new StringProperty();
        public readonly IntProperty ClanRatingPlace = new IntProperty();
        public readonly IntProperty MembersAmount = new IntProperty();

        public readonly AllianceEmblemContext ClanEmblem = new AllianceEmblemContext();
        public readonly WonderKingContext KingData = new WonderKingContext();

        public ClanUserInvitationContext() { }

        public void Set(long allianceId, RecommendationState state)
        {
            SetImpl(allianceId, state);
        }

        /// <summary>
        /// Keeps the search item so Refresh can read its academy flags, then fills the fields with
        /// State None until Refresh picks the role.
        /// </summary>
        public void Set(AllianceSearchItem recommendation)
        {
            _recommendation = recommendation;
            SetImpl(recommendation.AllianceId);
        }

        /// <summary>
        /// If the alliance note is not cached, nothing is set, not even _id. Rating place is reset
        /// to 0 here, and callers overwrite it afterwards with the real position.
        /// </summary>
        private void SetImpl(long allianceId, RecommendationState state = RecommendationState.None)
        {
            AllianceNote alliance = AppModel.AllianceNotes[allianceId];

            if (alliance == null)
                return;

            _id = allianceId;

            State.Set(state);
            ClanName.Set(alliance.Name);
            MembersAmount.Set(((Int32)alliance.MembersCount));
            ClanEmblem.Set(alliance);
            KingData.Set(alliance);
            ClanRatingPlace.Set(0);
        }

        /// <summary>
        /// Refresh runs again whenever the user's alliance data changes, so accepting, declining or
        /// sending requests updates the role.
        /// </summary>
        protected override void Subscribe(UserReadContext user)
        {
            Subscriber.Enable(user.Alliance.OnChanged);
        }

        /// <summary>
        /// Role priority: a pending invitation from this alliance wins. Otherwise Academy needs the
        /// stored search item to have its academy enabled and at least one vacancy, so 3 vacancies
        /// gives Academy and 0 gives Clan.
        /// </summary>
        protected override void Refresh(UserReadContext user)
        {
            AllianceNote alliance = AppModel.AllianceNotes[_id];

            if (alliance == null || user.Alliance == null)
                return;

           UserAllianceInvitation invite = user.Alliance.UserAllainceInvitations.FirstOrDefault(i => i.AllianceId == _id);

            if (invite != null)
            {
                State.Set(RecommendationState.Invite);
                // The inviter's name comes from the cached user note of the invitation's sender.
                InviterName.Set(AppModel.UserNotes[invite.InviterUserId].UserName);
            }
            else
            {
                State.Set(_recommendation != null && _recommendation.AcademyEnabled && _recommendation.AcademyVacanciesCount > 0 ? RecommendationState.Academy : RecommendationState.Clan);
            }

            // Request status only matters for clan applications, so in other roles it keeps its
            // previous value.
            if (State.Read() == RecommendationState.Clan)
            {
                IsRequestAlreadySent.Set(user.Alliance.UserAllainceRequests.FirstOrDefault(r => r.AllianceId == _id) != null);
            }
            
            ClanName.Set(alliance.Name);
            MembersAmount.Set((Int32)alliance.MembersCount);
            ClanEmblem.Set(alliance);
            KingData.Set(alliance);
        }

        /// <summary>
        /// Opens the clan description form for the stored id, or shows a not-found notice if the
        /// alliance note is no longer cached.
        /// </summary>
        public void OpenClanDetails()
        {
            AllianceNote alliance = AppModel.AllianceNotes[_id];

            if (alliance == null)
            {
                AppModel.Notifications.Push("Alliance_NotFound", NotificationGroupId.None);
            }
            else
            {
                AppViewModel.Forms.Open(FormType.ClanDescriptionForm, new ClanDescriptionFormContext.State {AllianceId = _id});
            }
        }

        /// <summary>
        /// Accepts only in the Invite role, and only if the user is not already in an alliance and
        /// the invitation is still in the user's list.
        /// </summary>
        public void AcceptInvitation()
        {
            if (State.Read() != RecommendationState.Invite)
                return;

            UserAllianceInvitation invitation = null;

            using (UserReadContext user = AppModel.ReadUserOrUseCurrent())
            {
                if (user.Alliance.HasAlliance)
                {
                    AppModel.Notifications.Push("forms-formConsulate_allianceList_invitesToAllianceItemRenderer_accept_invitation02", NotificationGroupId.Alliance);
                    return;
                }
            
                // The list is searched only when it exists and has entries. Otherwise invitation
                // stays null and the not-found notice is shown.
                if (user.Alliance.UserAllainceInvitations != null && AotFixes.AotAny(user.Alliance.UserAllainceInvitations))
                {
                    invitation = user.Alliance.UserAllainceInvitations.FirstOrDefault(i => i.AllianceId == _id);
                }
            }

            if (invitation != null)
            {
                AllianceNote alliance = AppModel.AllianceNotes[_id];

                if (alliance == null)
                {
                    AppModel.Notifications.Push("Alliance_NotFound", NotificationGroupId.None);
                    return;
                }
                
                new AcceptAllianceInvitationCmd(_id)
                    .IfOk(cmd =>
                    {
                        // On success a message box says the invitation is being processed, and
                        // pressing Ok closes all popups.
                        AppViewModel.Dialogs.OpenMessageBox(Localization.Get("forms-formConsulate_invite_in_process"), new[] { new ButtonContext.AlertButtonData { Type = DialogResult.Ok } }, result =>
                        {
                            if (result == DialogResult.Ok)
                            {
                                AppViewModel.CloseAllPopups();
                            }
                        });
                    })
                    .Execute();
            }
            else
            {
                AppModel.Notifications.Push("Alliance_NotFound", NotificationGroupId.None);
            }
        }

        /// <summary>
        /// Declines this alliance's invitation when the row is in the Invite role and the user
        /// still holds it. Otherwise nothing happens.
        /// </summary>
        public void DeleteInvitation()
        {
            if (State.Read() != RecommendationState.Invite)
                return;

            UserAllianceInvitation invitation;

            using (UserReadContext user = AppModel.TryReadUser())
            {
                invitation = user.Alliance.UserAllainceInvitations.FirstOrDefault(i => i.AllianceId == _id);
               
            }

            if (invitation != null)
            {
                new DeclineAllianceInvitationCmd(invitation).Execute();
            }
        }

        /// <summary>
        /// Checks run in order: a join already in progress, existing membership, then the minimum
        /// member level from static data. The first failure shows its notice and stops.
        /// </summary>
        public void JoinAcademy()
        {
            if (State.Read() != RecommendationState.Academy)
                return;

            using (UserReadContext user = AppModel.ReadUser())
            {
                if (user.Alliance.IsAcademyJoiningRequestInProgress)
                {
                    AppModel.Notifications.Push("forms-formClan-notifyJoinAcademyInProgress",
                        NotificationGroupId.None);
                    return;
                }

                if (user.Alliance.HasAlliance)
                {
                    AppModel.Notifications.Push("formConculate_groupCreateAlliance_allianceListItemRendererView_enter03",
                        NotificationGroupId.None);
                    return;
                }

                if (user.Experience.Level < StaticData.Current.AllianceData.MinimumMemberLevel)
                {
                    AppModel.Notifications.PushLocalizedNotification(Localizer.Instance.Localize("forms-formConculate_groupAсademy_levelMember",
                        StaticData.Current.AllianceData.MinimumMemberLevel),
                        NotificationGroupId.Alliance);
                    return;
                }
            }

            // The command is sent only when the cached alliance still has its academy enabled;
            // otherwise the call ends without a notice.
            AllianceNote alliance = AppModel.AllianceNotes[_id];
            if (alliance != null && alliance.AcademyData != null && alliance.AcademyData.AcademyEnabled)
            {
                new AllianceJoinAcademyCmd(alliance)
                    .IfOk(cmd =>
                    {
                        AppModel.Notifications.Push("forms-formClan-notifyJoinAcademySucces",
                        NotificationGroupId.Alliance);
                    })
                    .Execute();
            }
        }

        /// <summary>
        /// Applies to this alliance in the Clan role after the level, membership and
        /// alliance-exists checks, which all run inside one read context.
        /// </summary>
        public void RequestClanMembership()
        {
            if (State.Read() != RecommendationState.Clan)
                return;

            using (UserReadContext user = AppModel.ReadUser())
            {
                if (user.Experience.Level < StaticData.Current.AllianceData.MinimumMemberLevel)
                {
                    AppModel.Notifications.PushLocalizedNotification(Localizer.Instance.Localize("forms-formConculate_groupCreateAlliance_levelMember01",
                        StaticData.Current.AllianceData.MinimumMemberLevel),
                        NotificationGroupId.Alliance);
                    return;
                }

                if (user.Alliance.HasAlliance)
                {
                    AppModel.Notifications.Push("formConculate_groupCreateAlliance_allianceListItemRendererView_enter03",
                        NotificationGroupId.None);
                    return;
                }
                
                AllianceNote alliance = AppModel.AllianceNotes[_id];

                if (alliance == null)
                {
                    AppModel.Notifications.Push("Alliance_Deleted", NotificationGroupId.None);
                    return;
                }
            }

            new AddAllianceRequestCmd(_id)
                .IfOk(cmd =>
                {
                    AppModel.Notifications.Push("forms-formConculate_groupCreateAlliance_allianceListItemRendererView_enter02", NotificationGroupId.Alliance);
                })
                .Execute();
        }

        /// <summary>
        /// Cancels the user's pending request to this alliance if one exists. It only acts in the
        /// Clan role.
        /// </summary>
        public void RemoveRequestMembership()
        {
            if (State.Read() != RecommendationState.Clan)
                return;

            UserAllianceRequest request;

            using (UserReadContext user = AppModel.TryReadUser())
            {
                request = user.Alliance.UserAllainceRequests.FirstOrDefault(i => i.AllianceId == _id);
            }
            
            if (request != null)
            {
                new CancelAllianceRequestCmd(request).Execute();
            }
        }
    }
}
