/*
 * Backs a rank picker popup that works in one of two modes chosen by State. With
 * ShouldReturnSelected and a callback, the ticked UI indexes are turned back into rank ids, the
 * first two indexes are forced in, and the list is handed to the callback. Otherwise the single
 * chosen rank is checked against the current user's own membership and sent with ChangeRankCmd.
 * AllianceMemberRankHelper converts both ways between rank ids and the UI indexes the view works
 * with.
 */
namespace Assets.ViewModel.Base.Forms.Clans
{
    using Assets.Model.Base;
    using Assets.Model.Base.Common.Localization;
    using Assets.Model.Base.Gameplay;
    using Assets.Model.Base.Gameplay.Alliances.Commands;
    using Assets.Model.Base.Gameplay.Alliances.Data;
    using Assets.Model.Base.Gameplay.Static;
    using Assets.Model.Base.Gameplay.Users.Data;
    using Assets.Model.Base.Gameplay.Users.Notes;
    using Assets.ViewModel.Base.Common.Contextes;
    using Assets.ViewModel.Base.Common.Contextes.Core;
    using Assets.ViewModel.Base.Common.Misc;
    using Assets.ViewModel.Base.Popups;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class AllianceChangeRankPopupContext : PopupContext<AllianceChangeRankPopupContext.State>
    {
        public readonly IntProperty RankIndex = new IntProperty();
        public readonly Property<List<int>> LockedIndexes = new Property<List<int>>();
        public readonly Property<List<int>> RankIndexes = new Property<List<int>>();
        public readonly BoolProperty IsMultiselectable = new BoolProperty();
        public readonly BoolProperty AcademyEnabled = new BoolProperty();

        public AllianceChangeRankPopupContext()
        {
        }

        /// <summary>
        /// Adds UI indexes 0 and 1 if the view left them out, matching the indexes locked in Set;
        /// it works on a copy and stores that copy back through Set.
        /// </summary>
        private void CheckSelectedRanks()
        {
            List<int> list = new List<int>(this.RankIndexes.Value);
            if (!list.Contains(0))
            {
                list.Add(0);
            }
            if (!list.Contains(1))
            {
                list.Add(1);
            }
            this.RankIndexes.Set(list);
        }

        public void ClosePopup()
        {
            this.Close(false);
        }

        /// <summary>
        /// Called directly with Yes, and also as the callback of the leadership confirmation box,
        /// which passes the user's answer; only Yes sends ChangeRankCmd, and the popup closes when
        /// the command succeeds.
        /// </summary>
        private void ExecuteChangeRankCommand(DialogResult result = DialogResult.Yes)
        {
            if (this.CurrentState.RankId == AllianceMemberRankHelper.GetRankIdFromUIIndex(this.RankIndex.ValueOrDefault))
            {
                this.ClosePopup();
            }
            if (result == DialogResult.Yes)
            {
                new ChangeRankCmd(this.CurrentState.UserId, AllianceMemberRankHelper.GetRankIdFromUIIndex(this.RankIndex.ValueOrDefault)).IfOk(cmd => this.ClosePopup()).Execute();
            }
        }

        /// <summary>
        /// Returns true when the rank change may be sent right away; false means the change was
        /// either rejected with a notification or deferred to the confirmation box.
        /// </summary>
        private bool CheckSelectedRank(UserReadContext user)
        {
            AllianceMemberRankId rankId = user.Alliance.CurrentMember.RankId;
            AllianceMemberRankId objB = AllianceMemberRankHelper.GetRankIdFromUIIndex(this.RankIndex.ValueOrDefault);
            // A leader choosing Leader for another member gets a yes/no box and this method
            // returns false; the box's callback sends the command later.
            if (user.Alliance.HasAlliance && (rankId == AllianceMemberRankId.Leader) && (objB == AllianceMemberRankId.Leader))
            {
                AppViewModel.Dialogs.OpenMessageBox(Localizer.Instance.Localize("forms-formConculate_changeRankControl_set_new_owner"), DialogResult.Yes | DialogResult.No, true, new Action<DialogResult>(this.ExecuteChangeRankCommand), null, true);
            }
            else
            {
                if (rankId == objB)
                {
                    AppModel.Notifications.Push("Alliance_CannotChangeRankOfEqualMember", NotificationGroupId.None);
                    return false;
                }
                // The target's note may be missing, in which case the minimum owner level check is
                // skipped.
                UserNote note = AppModel.UserNotes[this.CurrentState.UserId];
                if (((note != null) && (objB == AllianceMemberRankId.Leader)) && (note.Level < StaticData.Current.AllianceData.MinimumOwnerLevel))
                {
                    object[] parameters = new object[] { StaticData.Current.AllianceData.MinimumOwnerLevel };
                    AppModel.Notifications.PushLocalizedNotification(Localizer.Instance.Localize("forms-formConculate_groupCreateAlliance_levelOwner02", parameters), NotificationGroupId.Alliance);
                    return false;
                }
                // This check and the final one rely on the numeric order of rank ids: the current
                // user's id may not exceed the selected one.
                if (rankId > objB)
                {
                    AppModel.Notifications.Push("Alliance_CannotSetRankHigherOrEqualThanCurrentUserRank", NotificationGroupId.None);
                    return false;
                }
                // The current user must be in an alliance, have a smaller id than the target's
                // present rank, be at most ViceLeader, and either have a smaller id than the
                // selected rank or be the alliance lead choosing Leader.
                return (user.Alliance.HasAlliance && (user.Alliance.CurrentMember.RankId < this.CurrentState.RankId) && (user.Alliance.CurrentMember.RankId <= AllianceMemberRankId.ViceLeader) && ((user.Alliance.CurrentMember.RankId < AllianceMemberRankHelper.GetRankIdFromUIIndex(this.RankIndex.ValueOrDefault)) || (user.Alliance.IsAllianceLead && (AllianceMemberRankHelper.GetRankIdFromUIIndex(this.RankIndex.ValueOrDefault) == AllianceMemberRankId.Leader))));
            }
            return false;
        }

        protected override void Set()
        {
            if (this.CurrentState != null)
            {
                this.IsMultiselectable.Set(this.CurrentState.ShouldReturnSelected);
                this.AcademyEnabled.Set(this.CurrentState.AcademyEnabled);
                // None leaves RankIndex unset, so the view keeps whatever index it already holds.
                if (this.CurrentState.RankId != AllianceMemberRankId.None)
                {
                    this.RankIndex.Set(AllianceMemberRankHelper.GetUIRankIndex(this.CurrentState.RankId));
                }
                if (this.CurrentState.RankIds != null)
                {
                    List<int> list = this.CurrentState.RankIds.Select<AllianceMemberRankId, int>(id => AllianceMemberRankHelper.GetUIRankIndex(id)).ToList<int>();
                    this.RankIndexes.Set(list);
                    // The first two indexes are locked on in multiselect mode, and
                    // CheckSelectedRanks adds them again before the callback runs.
                    this.LockedIndexes.Set(new List<int> { 0, 1 });
                }
            }
        }

        public void OnSetButtonClick()
        {
            using (UserReadContext context = AppModel.ReadUserOrUseCurrent())
            {
                // Multiselect mode without a callback falls through to the single-rank change
                // path.
                if (this.CurrentState.ShouldReturnSelected && (this.CurrentState.Callback != null))
                {
                    // With no selection list, the click does nothing and the popup stays open.
                    if (this.RankIndexes.Value != null)
                    {
                        this.CheckSelectedRanks();
                        List<AllianceMemberRankId> ranks = (from index in this.RankIndexes.Value
                            select AllianceMemberRankHelper.GetRankIdFromUIIndex(index)).ToList<AllianceMemberRankId>();
                        if (!this.AcademyEnabled.ValueOrDefault)
                        {
                            // List.Remove drops only the first Trainee entry.
                            ranks.Remove(AllianceMemberRankId.Trainee);
                        }
                        this.CurrentState.Callback(ranks);
                        this.ClosePopup();
                    }
                }
                else if (this.CheckSelectedRank(context))
                {
                    // ExecuteChangeRankCommand is reached here only after the checks pass.
                    this.ExecuteChangeRankCommand(DialogResult.Yes);
                }
            }
        }

        public class State
        {
            public Action<List<AllianceMemberRankId>> Callback;
            public AllianceMemberRankId RankId;
            /// <summary>
            /// Ranks preselected in multiselect mode; null leaves RankIndexes and LockedIndexes as
            /// they were.
            /// </summary>
            public List<AllianceMemberRankId> RankIds;
            public bool ShouldReturnSelected;
            public long UserId;
            public bool AcademyEnabled;
        }
    }
}
