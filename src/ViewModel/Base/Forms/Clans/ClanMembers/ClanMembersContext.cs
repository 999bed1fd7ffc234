/*
 * Backs the alliance member list: the rows for the selected rank tab, a search result list, and
 * the labels and permission flags for the viewer's rank. Every tab change, refresh and search
 * builds rows afresh as ClanMemberContext instances from the membership, each given the current
 * edit-mode flag. While a search is active (IsShearchRuning), Refresh only reruns the search and
 * leaves the tab rows, labels and permissions as they are. Edit mode is toggled here and pushed
 * into every row, and each row still limits it to clan mates.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Model.Base;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Common.Misc;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Alliances.Data;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Users.Notes;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Forms.Clans.Invitations;
using Assets.ViewModel.Base.Forms.Mail;

namespace Assets.ViewModel.Base.Forms.Clans.ClanMembers
{
    public class ClanMembersContext : RefreshableContext
    {
        #region Public Fields

        /// <summary>
        /// Rows of the selected tab. Trainee rows go to NewbieMembers and all other ranks to
        /// Members, and only one of the two is filled at a time.
        /// </summary>
        public readonly Collection<ClanMemberContext> Members = new Collection<ClanMemberContext> ();
        public readonly Collection<ClanMemberContext> NewbieMembers = new Collection<ClanMemberContext> ();
        public readonly Collection<ClanMemberContext> SearchResult = new Collection<ClanMemberContext> ();
        public readonly StringProperty CandidatesAndInvites = new StringProperty ();
        /// <summary>
        /// Index cast to ClanRankHelper.ClanMemberRank; TabIndexOnChange maps it to a rank.
        /// </summary>
        public readonly Property<int> RankTabIndex = new Property<int> ();
        public readonly BoolProperty IsEditModeOn = new BoolProperty ();
        public readonly BoolProperty CanSwitchToEditMode = new BoolProperty ();
        public readonly BoolProperty CanWriteToAll = new BoolProperty ();
        public readonly StringProperty WriteToAllButtonLabel = new StringProperty ();
        public readonly StringProperty RankName = new StringProperty ();
        /// <summary>
        /// True after a non-empty search text was submitted; it switches Refresh into search-only
        /// mode.
        /// </summary>
        public readonly BoolProperty IsShearchRuning = new BoolProperty ();
        public readonly BoolProperty IsClanMatesNotFound = new BoolProperty ();
        public readonly StringProperty SearchText = new StringProperty ();
        #endregion

        public ClanMembersContext ()
        {
        }
        /// <summary>
        /// Each subscription starts with edit mode and search off, builds the current tab's rows
        /// once, then rebuilds them on every RankTabIndex change.
        /// </summary>
        protected override void Subscribe (UserReadContext user)
        {
            IsEditModeOn.Set (false);
            IsShearchRuning.Set (false);
            foreach (var item in Members.ToList()) {
                item.SwitchEditMode (IsEditModeOn);
            }
            foreach (var item in NewbieMembers.ToList()) {
                item.SwitchEditMode(IsEditModeOn);
            }

            Subscriber.Enable (user.Alliance.OnChanged);
            Subscriber.Enable (user.Alliance.Membership.MembersChanged);
            Subscriber.Enable (user.Alliance.Membership.InvitationsChanged);
            Subscriber.Enable (user.Alliance.Membership.RequestsChanged);
            TabIndexOnChange ();
            RankTabIndex.OnChange += TabIndexOnChange;
        }

        protected override void Refresh (UserReadContext user)
        {
            if (IsShearchRuning.Value) {
                if (!string.IsNullOrEmpty(SearchText.Value)) {
                    Search();
                }
                return;
            }
            if (user.Alliance.HasAlliance) {
                TabIndexOnChange ();
                // Smaller rank values are more senior here. Deputy or above may write to all and
                // sees counts: with 2 requests and 5 invitations, the label reads as
                // candidates(2)/invites(5).
                CanWriteToAll.Set (user.Alliance.CurrentMember.RankId <= AllianceMemberRankId.Deputy);
                if (CanWriteToAll.Value) {
                    CandidatesAndInvites.Set (string.Format ("{0}({1})/{2}({3})",
                        Localizer.Instance.Localize ("forms-formConculate_groupMyAlliance_candidates"),
                        user.Alliance.Membership.Requests.Count (),
                        Localizer.Instance.Localize ("forms-formConculate_groupMyAlliance_invites"),
                        user.Alliance.Membership.Invitations.Count ()));
                } else {
                    CandidatesAndInvites.Set (string.Format ("{0}/{1}",
                        Localizer.Instance.Localize ("forms-formConculate_groupMyAlliance_candidates"),
                        Localizer.Instance.Localize ("forms-formConculate_groupMyAlliance_invites")));
                }
                // Newbie or above may enter edit mode.
                CanSwitchToEditMode.Set (user.Alliance.CurrentMember.RankId <= AllianceMemberRankId.Newbie);
                WriteToAllButtonLabel.Set (GetClanMessagesDailyLimit(user));
            }
        }

        protected override void RefreshFake ()
        {
        }

        /// <summary>
        /// Builds a row for every member and keeps those whose loaded name contains SearchText,
        /// ignoring case under the invariant culture. The results replace the previous ones, and
        /// IsClanMatesNotFound is true when nothing matched.
        /// </summary>
        private void Search ()
        {
            var alliances = new List<AllianceMember>();
            var result = new List<ClanMemberContext>();
            using (UserReadContext user = AppModel.ReadUserOrUseCurrent ()) {
                alliances.AddRange (user.Alliance.Membership.Members.ToList());
                foreach (var member in alliances) {
                    ClanMemberContext contextMember = new ClanMemberContext ();
                    contextMember.Set (member, member.UserId == user.Id, IsEditModeOn);
                    // A member without a loaded note has no name and cannot match.
                    if (contextMember.UserName.Value != null && StringUtils.Contains (contextMember.UserName.Value, SearchText.Value, System.StringComparison.InvariantCultureIgnoreCase)) {
                        result.Add(contextMember);
                    }
                }
            }
            IsClanMatesNotFound.Set (result.Count<1);
            SearchResult.Set(result);
        }

        /// <summary>
        /// Ranks below Deputy get the bare label. Leaders and deputies see remaining/limit from
        /// their own pool. With a limit of 5, sending 2 shows (3/5), and sending 7 clamps remaining
        /// to 0, showing (0/5).
        /// </summary>
        private string GetClanMessagesDailyLimit(UserReadContext user)
        {
            string localize = Localizer.Instance.Localize("form-formConsulate_tabMyAllianceMembers_label_send_for_all");
            if (user.Alliance.CurrentMember.RankId > AllianceMemberRankId.Deputy)
            {
                return localize;
            }
            int remaining = user.Alliance.IsAllianceLead ? (StaticData.Current.AllianceData.LeaderMessagesDailyLimit) - user.Alliance.Message.LeaderDailyMessagesSent : (StaticData.Current.AllianceData.DeputyMessagesDailyLimit)  - user.Alliance.Message.DeputiesDailyMessagesSent;
            int limit = user.Alliance.IsAllianceLead ? StaticData.Current.AllianceData.LeaderMessagesDailyLimit : StaticData.Current.AllianceData.DeputyMessagesDailyLimit;
            return string.Format("{0} ({1}/{2})", localize, remaining < 0 ? 0 : remaining, limit);
        }

        private void TabIndexOnChange ()
        {
            var rank = ClanRankHelper.Ranks[(ClanRankHelper.ClanMemberRank)RankTabIndex.Value];
            var alliances = new List<AllianceMember>();
            var result = new List<ClanMemberContext>();
            using (UserReadContext user = AppModel.ReadUserOrUseCurrent ()) {
                // Only members whose rank equals the tab's rank become rows.
                alliances.AddRange (user.Alliance.Membership.Members.ToList().Where(member => member.RankId == rank));
                foreach (var member in alliances) {
                    ClanMemberContext contextMember = new ClanMemberContext ();
                    contextMember.Set (member, member.UserId == user.Id, IsEditModeOn);
                    result.Add(contextMember);
                }
            }
            // Both lists are cleared, so moving between the Trainee tab and any other tab empties
            // the list that no longer applies.
            NewbieMembers.Clear();
            Members.Clear();
            if (rank == AllianceMemberRankId.Trainee) {
                NewbieMembers.AddRange (result);
            } else {
                Members.AddRange (result);
            }

            RankName.Set (Localizer.Instance.Localize (ClanRankHelper.RankNames [rank]));
        }

        public void OnInvitesClick ()
        {
            AppViewModel.Forms.Open(FormType.ClanInvitationsForm, new ClanInvitationsContext.State());
        }
        public void OnEditClick ()
        {
            // Toggles the flag and pushes it into all three row sets, so search rows follow too.
            IsEditModeOn.Set (!IsEditModeOn);
            foreach (var item in Members.ToList()) {
                item.SwitchEditMode(IsEditModeOn);
            }
            foreach (var item in NewbieMembers.ToList()) {
                item.SwitchEditMode(IsEditModeOn);
            }
            foreach (var item in SearchResult.ToList()) {
                item.SwitchEditMode(IsEditModeOn);
            }
        }

        public void OnWriteToAllClick ()
        {
            using(UserReadContext user = AppModel.ReadUser())
            {
                if (user.Alliance.HasAlliance)
                {
                    // Opens the mail dialog for the viewer's alliance id; nothing opens without an
                    // alliance.
                    AppViewModel.Forms.Open(FormType.MailDialogForm, new MailDialogFormContext.State() { AllianceId = user.Alliance.Id });
                }
            }
        }

        public void OnSearchClick()
        {
            // An empty text leaves search mode and rebuilds the tab rows instead of searching.
            IsShearchRuning.Set(!string.IsNullOrEmpty(SearchText.Value));
            if (!string.IsNullOrEmpty(SearchText.Value)) {
                Search();
            } else {
                TabIndexOnChange();
            }
        }
    }
}
