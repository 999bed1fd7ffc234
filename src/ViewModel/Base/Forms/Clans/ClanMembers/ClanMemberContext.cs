/*
 * Holds the bindable state of one alliance member row. That state is the name, avatar,
 * coordinates, distance from the viewer, last-visit label and rank, plus the flags that decide
 * which actions the row offers. Set fills everything from an AllianceMember and the cached user
 * note. Refresh later updates the same fields from the note and the viewer's alliance, using the
 * _userId stored by Set. IsMyClanMate must be current before SwitchEditMode and
 * SwitchRankChangeAvailability run, because both AND their input with it. LeaveClan, KickFromClan
 * and ChangeRank re-read the viewer's alliance at click time instead of relying on the shown
 * flags.
 */
using System;
using System.Linq;
using Assets.Model.Base;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Common.Misc;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Alliances.Commands;
using Assets.Model.Base.Gameplay.Alliances.Data;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Units;
using Assets.Model.Base.Gameplay.Users.Data;
using Assets.Model.Base.Gameplay.Users.Notes;
using Assets.Model.Base.Network.GameServer;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Controls;
using Assets.ViewModel.Base.Forms.Clans.Invitations;
using Assets.ViewModel.Base.Popups;

namespace Assets.ViewModel.Base.Forms.Clans.ClanMembers
{
    public class ClanMemberContext : RefreshableContext
    {
        /// <summary>
        /// Member this row stands for. Only Set assigns it, so Refresh and the actions look up user
        /// 0 until Set has succeeded once.
        /// </summary>
        private long _userId;
        public readonly StringProperty Distance = new StringProperty();
        public readonly StringProperty WasSeenLast = new StringProperty();
        public readonly StringProperty UserName = new StringProperty();
        public readonly AvatarContext Avatar = new AvatarContext();
        public readonly CoordinatesContext Coords = new CoordinatesContext();
        public readonly IntProperty Relationship = new IntProperty();
        public readonly BoolProperty IsMyFriend = new BoolProperty();
        public readonly BoolProperty IsMe = new BoolProperty();
        public readonly BoolProperty IsInEditMode = new BoolProperty();
        public readonly BoolProperty RankCanBeChanged = new BoolProperty();
        /// <summary>
        /// Rank as given to Set. Refresh never updates it, and the rank check and the rank popup
        /// both read this cached value.
        /// </summary>
        public readonly Property<AllianceMemberRankId> RankId = new Property<AllianceMemberRankId>();
        /// <summary>
        /// Seconds left before a Trainee is removed automatically. It is assigned only for Trainees
        /// and goes negative once the period has passed.
        /// </summary>
        public readonly DoubleProperty EliminationTimer = new DoubleProperty();
        public readonly BoolProperty CanBeKickedByMe = new BoolProperty();
        public readonly BoolProperty IsMyClanMate = new BoolProperty();

        public ClanMemberContext ()
        {
        }

        /// <summary>
        /// When AppModel.UserNotes has no note for the member, this returns before touching any
        /// property, so a reused context keeps its previous member's values and _userId.
        /// </summary>
        public void Set (AllianceMember member, bool isMe, bool isEditModeOn)
        {
            UserNote userNote = AppModel.UserNotes [member.UserId];
            if (userNote == null) {
                return;
            }
            _userId = member.UserId;
            RankId.Set (member.RankId);
            Avatar.Set (userNote);
            Coords.Set (userNote);

            // The helper returns a localization key rather than text, so it is localized here.
            WasSeenLast.Set (Localizer.Instance.Localize (GetLastVisitTimeString (member.LastVisitDate)));
            UserName.Set (userNote.UserName);
            using (UserReadContext user = AppModel.ReadUserOrUseCurrent ()) {
                var distance = UnitWrapperReadOnly.GetDistance (user.MapPos, userNote.MapPos);
                // Distance is rounded up (12.3 becomes 13) and wrapped in the [82BDF9]...[-]
                // markup before it goes into the localized template.
                Distance.Set (Localizer.Instance.Localize ("forms-formRadar_itemRenderer_radarItemRendererView_distance", new object[] { string.Format ("[82BDF9]{0}[-]", Math.Ceiling (distance)) }));
                // Checks membership in the viewer's own alliance. It must run before the two
                // Switch calls below, since both are gated by this flag.
                IsMyClanMate.Set (user.Alliance.HasAlliance && user.Alliance.Membership.Members.FirstOrDefault (m => m.UserId == _userId) != null);
            }

            IsMe.Set (isMe);
            IsMyFriend.Set (AppModel.UserNotes.GetUserNoteStatus (userNote) == UserNote.UserNoteStatus.Friend);
            // Passing false here also clears a flag that was on from earlier use of this context.
            SwitchEditMode (isEditModeOn);
            SwitchRankChangeAvailability (RankChangeAvailabilityChecker ());

            if (RankId.Value == AllianceMemberRankId.Trainee) {
                // Remaining time is the allowed hours × 3600 minus the seconds since RankSetDate,
                // or since JoinDate when RankSetDate is null. With 48 hours allowed and a rank set
                // 10 hours ago: 172800 − 36000 = 136800 seconds.
                EliminationTimer.Set (StaticData.Current.AllianceData.AutoDeletingFromAcademyHours * 60d * 60d - (AppModel.ServerTime.UtcNow - (member.RankSetDate.HasValue ? member.RankSetDate : member.JoinDate)).Value.TotalSeconds);
            }
        }

        protected override void Subscribe (UserReadContext user)
        {
            Subscriber.Enable (user.Alliance.OnChanged);
        }

        /// <summary>
        /// Like Set, this returns early and leaves the properties as they are when no note is
        /// present for _userId.
        /// </summary>
        protected override void Refresh (UserReadContext user)
        {
            UserNote userNote = AppModel.UserNotes [_userId];
            if (userNote == null) {
                return;
            }

            Avatar.Set (userNote);
            Coords.Set (userNote);
            UserName.Set (userNote.UserName);
            var distance = UnitWrapperReadOnly.GetDistance (user.MapPos, userNote.MapPos);
            Distance.Set (Localizer.Instance.Localize ("forms-formRadar_itemRenderer_radarItemRendererView_distance", new object[] { string.Format ("{0}{1}[-]", "[82BDF9]", Math.Ceiling (distance)) }));
            // Unlike Set, isMe is recomputed from the viewer's id.
            IsMe.Set (user.Id == _userId);
            IsMyFriend.Set (AppModel.UserNotes.GetUserNoteStatus (userNote, user) == UserNote.UserNoteStatus.Friend);
            // Feeds the current flag back in, so a refresh can keep or clear edit mode but never
            // turns it on.
            SwitchEditMode (IsInEditMode);
            SwitchRankChangeAvailability (RankChangeAvailabilityChecker ());

            if (user.Alliance.HasAlliance) {
                AllianceMember member = user.Alliance.Membership.Members.FirstOrDefault (m => m.UserId == _userId);
                IsMyClanMate.Set (member != null);
                // CanBeKickedByMe is computed only here. In these comparisons smaller rank values
                // are more senior, so the viewer must be Newbie or above and strictly above the
                // member. IsMyClanMate.Value is tested first, so member.RankId is not read when no
                // member was found.
                CanBeKickedByMe.Set (IsMyClanMate.Value && 
                    user.Alliance.CurrentMember.RankId <= AllianceMemberRankId.Newbie && user.Alliance.CurrentMember.RankId < member.RankId);
            }
            else {
                IsMyClanMate.Set (false);
                CanBeKickedByMe.Set (false);
            }
        }

        /// <summary>
        /// Edit mode takes effect only on rows of the viewer's clan mates; for other rows it is
        /// forced off whatever value is passed.
        /// </summary>
        public void SwitchEditMode (bool value)
        {
            IsInEditMode.Set (IsMyClanMate.Value && value);
        }

        public void SwitchRankChangeAvailability (bool value)
        {
            RankCanBeChanged.Set (IsMyClanMate.Value && value);
        }

        /// <summary>
        /// Opens its own read context and compares against the cached RankId. The viewer must be
        /// Newbie or above and strictly more senior than the row, so two members of the same rank
        /// cannot change each other's rank.
        /// </summary>
        private bool RankChangeAvailabilityChecker ()
        {
            using (UserReadContext user = AppModel.ReadUserOrUseCurrent ()) {
                return
                    user.Alliance.HasAlliance
                    && user.Alliance.CurrentMember.RankId < RankId.Value
                    && user.Alliance.CurrentMember.RankId <= AllianceMemberRankId.Newbie;
            }
        }

        /// <summary>
        /// Leaves the viewer's own alliance; _userId plays no part. A leader is refused while other
        /// members remain. This is checked once before the confirmation and again after Yes, since
        /// membership can change while the dialog is open.
        /// </summary>
        public void LeaveClan ()
        {
            using (UserReadContext user = AppModel.ReadUser ()) {

                if (user.Alliance.HasAlliance
                    && user.Alliance.CurrentMember.RankId == AllianceMemberRankId.Leader
                    && user.Alliance.Membership.Members.Count > 1) {
                    AppModel.Notifications.Push ("forms-formConculate_groupMyAlliance_allianceMemberItemRendererView_alert_stay_in_alliance02", NotificationGroupId.Alliance);
                    return;
                }
            }
            AppViewModel.Dialogs.OpenMessageBox (Localizer.Instance.Localize ("forms-formConculate_groupMyAlliance_allianceMemberItemRendererView_alert_left_alliance02"), DialogResult.Yes | DialogResult.No, true, result => {
                if (result == DialogResult.Yes) {
                    // -1 stays only on paths that return before the command is built.
                    long allianceId = -1;
                    using (UserEditContext user = AppModel.EditUserOrUseCurrent ()) {
                        if (user.Alliance != null && user.Alliance.HasAlliance) {
                            allianceId = user.Alliance.Id;
                            if (user.Alliance.CurrentMember.RankId == AllianceMemberRankId.Leader && user.Alliance.Membership.Members.Count>1) {
                                AppModel.Notifications.Push ("forms-formConculate_groupMyAlliance_allianceMemberItemRendererView_alert_stay_in_alliance02", NotificationGroupId.Alliance);
                                return;
                            }
                        }
                        else {
                            return;
                        }
                    }
                    // The success callback does nothing.
                    new LeaveAllianceCmd (
                        allianceId)
                            .IfOk (a => {

                            })
                            .Execute ();
                }
            }, null, true);
        }
        
        /// <summary>
        /// Looks up the row's member in the viewer's current membership. It refuses when the
        /// viewer's rank value is not strictly smaller than the member's, that is, when the member
        /// is of equal or higher rank. The command executes while the edit context is still open.
        /// </summary>
        public void KickFromClan ()
        {
            AllianceMember member = null;
            using (UserEditContext user = AppModel.EditUser ()) {
                if (user.Alliance != null && user.Alliance.HasAlliance) {
                    member = user.Alliance.Membership.Members.FirstOrDefault (m => m.UserId == _userId);
                }
                if (member != null) {
                    if (user.Alliance.CurrentMember.RankId >= member.RankId) {
                        AppModel.Notifications.Push ("Alliance_CannotRemoveEqualOrHigherRankUser", NotificationGroupId.None);
                        return;
                    }
                    new RemoveFromAllianceCmd (member).Execute ();
                }
                else {
                    AppModel.Notifications.Push ("Alliance_UserIsNotAllianceMember", NotificationGroupId.None);
                }
            }
        }

        /// <summary>
        /// Refuses a change to the viewer's own rank first. It then resolves the member and the
        /// academy flag inside the read context and opens the popup after that context is disposed.
        /// The popup receives the cached RankId, not member.RankId.
        /// </summary>
        public void ChangeRank ()
        {
            AllianceMember member = null;
            bool academyEnabled = false;
            using (UserReadContext user = AppModel.ReadUser ()) {
                if (user.Id == _userId) {
                    AppModel.Notifications.Push ("Alliance_UserIsNotAllowedToChangeHisRank", NotificationGroupId.None);
                    return;
                }
                if (user.Alliance != null && user.Alliance.HasAlliance) {
                    member = user.Alliance.Membership.Members.FirstOrDefault (m => m.UserId == _userId);
                    if (user.Alliance.Academy != null) {
                        academyEnabled = user.Alliance.Academy.AcademyEnabled;
                    }
                }
            }
            if (member == null) {
                AppModel.Notifications.Push ("Alliance_UserIsNotAllianceMember", NotificationGroupId.None);
            }
            else {
                AppViewModel.OverlayForms.Open (PopupType.AllianceChangeRankPopup, new AllianceChangeRankPopupContext.State() { RankId = RankId.Value, UserId = _userId, AcademyEnabled = academyEnabled });
            }
        }

        /// <summary>
        /// Returns a localization key from the whole calendar days between the server's UTC date
        /// and the visit date: 0 gives today, 1 yesterday, 2 and 3 their own keys, and more than 3
        /// long time. For example, a visit on day 10 seen on day 13 counts 3 and gives 3_days. A
        /// visit dated after today gives a negative count and falls through to yesterday.
        /// </summary>
        public string GetLastVisitTimeString (DateTime? lastVisitDate)
        {
            if (lastVisitDate == null)
                return null;
            if (AppModel.ServerTime.UtcNow.Date == ((DateTime)lastVisitDate).Date) {
                return "controls-MemberStateControl_state_today";
            }
            var resultDays = (AppModel.ServerTime.UtcNow.Date - ((DateTime)lastVisitDate).Date).TotalDays;
            if (resultDays > 3) {
                return "controls-MemberStateControl_state_long_time";
            }
            if (resultDays > 2) {
                return "controls-MemberStateControl_state_3_days";
            }
            if (resultDays > 1) {
                return "controls-MemberStateControl_state_2_days";
            }
            return "controls-MemberStateControl_state_yesterday";
        }
    }
}
