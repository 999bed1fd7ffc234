/*
 * Shows one row for a clan relation, which can be a member, a pending member or an invitation,
 * with the other user's name, coordinates and avatar taken from user notes. The two Set overloads
 * map the source onto ClanState. That state chooses the cancel button label and the confirmation
 * text, and marks new entries. OnAccept checks clan capacity inside an edit-user scope before
 * sending the accept command. OnCancel asks for confirmation before sending the cancel command.
 * Both return early when the model is inactive or no user id has been stored.
 */
using Assets.Model.Base;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Clan.Commands;
using Assets.Model.Base.Gameplay.Clan.Data;
using Assets.Model.Base.Gameplay.Users.Notes;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Controls;
using Assets.ViewModel.Base.Popups;

namespace Assets.ViewModel.Base.Forms.Embassy
{
    /// Отсюда прийдется дергать пользователя
    public class EmbassiesListItemContext : SimpleContext
    {
        /// <summary>
        /// Confirmation key for OnCancel. When it is null or empty, OnCancel falls back to the
        /// member key.
        /// </summary>
        private string _popupMessageLocalizationKey;

        public readonly StringProperty Name = new StringProperty();
        public readonly CoordinatesContext Coordinates = new CoordinatesContext();
        public readonly AvatarContext AvatarContext = new AvatarContext();
        public StringProperty CancelButtonLabelName = new StringProperty();
        public readonly IntProperty State = new IntProperty();
        public readonly BoolProperty IsNewClan = new BoolProperty();

        private long? _userId;

        /// <summary>
        /// A member state of numeric 0 maps to Member; every other state maps to NotAccepted.
        /// </summary>
        public void Set(UserReadContext user, ClanMember clanMember)
        {
            var userData = AppModel.UserNotes[clanMember.UserId];
            SetUpUserData(userData);
            SetUserClanState((int) clanMember.State == 0 ? ClanState.Member : ClanState.NotAccepted);
        }


        /// <summary>
        /// For invitations the row shows the inviter, and _userId becomes the inviter's id, so
        /// accept and cancel act on that user.
        /// </summary>
        public void Set(UserReadContext user, ClanInvitation clanMember)
        {
            UserNote userData = AppModel.UserNotes[clanMember.InviterUserId];
            SetUpUserData(userData);
            SetUserClanState(ClanState.Invite);
        }

        /// <summary>
        /// NotAccepted sets neither the label nor the key, so both keep earlier values. IsNewClan
        /// is only ever set to true here, never back to false.
        /// </summary>
        public void SetUserClanState(ClanState state)
        {
            switch (state)
            {
                case ClanState.Invite:
                    _popupMessageLocalizationKey = "forms-formConsulate_embassies_break_union_confirm";
                    CancelButtonLabelName.Set(Model.Base.Common.Localization.Localizer.Instance.Localize("forms-formClanInvitations-decline"));
                    break;
                case ClanState.Member:
                    _popupMessageLocalizationKey = "forms-formConsulate_embassies_participantsItemRenderer_break_union_confirm";
                    CancelButtonLabelName.Set(Model.Base.Common.Localization.Localizer.Instance.Localize("forms-formEmbassy_embassyItem_cancelButton"));
                    break;
            }
            State.Set((int) state);
            if ((int) state == (int) ClanState.Invite || state == ClanState.NotAccepted)
            {
                IsNewClan.Set(true);
            }
        }

        private void SetUpUserData(UserNote userData)
        {
            // The id stored here is the one OnAccept and OnCancel send.
            _userId = userData.Id;
            Name.Set(userData.UserName);
            Coordinates.Set(userData);
            AvatarContext.Set(userData);
        }

        /// <summary>
        /// There are three outcomes. If the ally count is at the global clan limit and no slot is
        /// free, the max-embassies notice opens with a link to the alliance info tab. If a slot is
        /// free, the accept command is sent. Otherwise a notice reports the current maxAllies, for
        /// example when the count is below the global limit but full.
        /// </summary>
        public void OnAccept()
        {
            if (!AppModel.IsActive || _userId == null)
            {
                return;
            }

            using (var user = AppModel.EditUser())
            {
                var maxAllies = user.ConstructionData.NumberOfAllies;
                if (maxAllies == Model.Base.Gameplay.Static.StaticData.Current.MaxClanMembersLimit && !user.Clan.CanAddMember)
                {
                    AppModel.Notifications.Push("forms-formConsulate_consulateSelectFriendControl_max_embassies", Model.Base.Gameplay.Users.Data.NotificationGroupId.Alliance, Model.Base.Common.Notification.NotificationTransitionType.EmbassyFormAllianceInfoTab);
                }
                else if (user.Clan.CanAddMember)
                {
                    new ClanAcceptCmd(_userId.Value).Execute();
                }
                else
                {
                    AppModel.Notifications.PushLocalizedNotification(Model.Base.Common.Localization.Localizer.Instance.Localize("forms-formConsulate_embassies_invitesItemRenderer_max_on_lvl", maxAllies), Model.Base.Gameplay.Users.Data.NotificationGroupId.Alliance);
                }
            }
        }

        public void OnCancel()
        {
            if (!AppModel.IsActive || _userId == null)
            {
                return;
            }

            // The confirmation text is localized with the row's Name as its argument.
            AppViewModel.Dialogs.OpenMessageBox(Model.Base.Common.Localization.Localizer.Instance.Localize(string.IsNullOrEmpty(_popupMessageLocalizationKey) ? "forms-formConsulate_embassies_participantsItemRenderer_break_union_confirm" : _popupMessageLocalizationKey, Name.Value),
                DialogResult.Yes | DialogResult.No, true, result =>
                {
                    if (result == DialogResult.Yes)
                    {
                        new ClanCancel(_userId.Value).Execute();
                    }
                });
        }

        /// <summary>
        /// State stores these numbers, and EmbassiesTabContext sorts on them: Invite first, then
        /// Member, then NotAccepted.
        /// </summary>
        public enum ClanState
        {
            Invite = 0,
            Member = 1,
            NotAccepted = 2,
        }
    }
}
