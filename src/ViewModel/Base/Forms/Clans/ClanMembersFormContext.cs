/*
 * Shows the members of one alliance, split into tabs by rank. When the form is enabled, OnEnabled
 * requests the alliance given by CurrentState.AllianceId. On success it builds one member context
 * per returned member into AllMembers and marks the current user's own entry. TabIndexOnChange
 * then copies the members whose rank matches the selected tab into DisplayedMembers; it runs after
 * each load and again whenever RankTabIndex changes. ClanRankHelper supplies the tab-to-rank
 * mapping and a text key per rank.
 */
using Assets.Model.Base;
using Assets.Model.Base.Common.Events;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Alliances.Commands;
using Assets.Model.Base.Gameplay.Alliances.Data;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Users.Data;
using Assets.Model.Base.Network.GameServer;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using System.Collections.Generic;
using System.Linq;

namespace Assets.ViewModel.Base.Forms.Clans
{
    public class ClanMembersFormContext : FormContext<ClanMembersFormContext.State>
    {
        #region Fields and Properties

        /// <summary>
        /// The list bound to the screen, a subset of AllMembers. Only TabIndexOnChange fills it,
        /// never the server response directly.
        /// </summary>
        public readonly Collection<ClanMembers.ClanMemberContext> DisplayedMembers = new Collection<ClanMembers.ClanMemberContext>();
        /// <summary>
        /// Every member from the last visit request, of any rank; tab filtering reads from here.
        /// </summary>
        public readonly Collection<ClanMembers.ClanMemberContext> AllMembers = new Collection<ClanMembers.ClanMemberContext>();

        /// <summary>
        /// Zero-based index of the selected rank tab. It is cast to ClanRankHelper.ClanMemberRank,
        /// so it must stay within 0 to 8.
        /// </summary>
        public readonly Property<int> RankTabIndex = new Property<int>();

        #endregion

        #region Methods

        protected override void Initialize(UserReadContext user)
        {
            CanGoBack.Set(true);
            // Subscribed once, so each tab change refilters the members already loaded without
            // sending a new request.
            RankTabIndex.OnChange += TabIndexOnChange;
        }

        protected override void OnEnabled()
        {
            // Starts from an empty list, so enabling the form again rebuilds the members instead
            // of appending them after the previous ones.
            AllMembers.Set(new Collection<ClanMembers.ClanMemberContext>());
            new AllianceVisitCmd(CurrentState.AllianceId)
            .IfOk(cmd =>
            {
                var userResponse = (AllianceVisitCmd)cmd;
                foreach (var member in userResponse.Dto.GameData.MembershipData.Members)
                {
                    var allianceMemberContext = new ClanMembers.ClanMemberContext();
                    using (UserReadContext readUser = AppModel.ReadUserOrUseCurrent())
                    {
                        // The second argument flags the current user's own entry by comparing user
                        // ids.
                        allianceMemberContext.Set(member, member.UserId == readUser.Id, false);
                    }
                    AllMembers.Add(allianceMemberContext);
                }

                // Applies the current tab once the list is complete, because RankTabIndex may not
                // change after loading and its handler would then not run.
                TabIndexOnChange();
            })
            .Execute();
        }

        private void TabIndexOnChange()
        {
            // Converts the tab index to the enum and then to the server rank. For example, index 2
            // becomes ClanMemberRank.Procurator and then AllianceMemberRankId.Procurator. An index
            // with no enum member has no key in Ranks, and the dictionary lookup throws
            // KeyNotFoundException.
            AllianceMemberRankId rank = ClanRankHelper.Ranks[(ClanRankHelper.ClanMemberRank)RankTabIndex.Value];
            DisplayedMembers.Set(new Collection<ClanMembers.ClanMemberContext>());
            foreach (ClanMembers.ClanMemberContext member in AllMembers.Where(member => (AllianceMemberRankId)member.RankId == rank))
            {
                // Every member leaves edit mode whenever it is shown under a tab.
                member.SwitchEditMode(false);
                DisplayedMembers.Add(member);
            }
        }

        #endregion

        public class State
        {
            public long AllianceId;
        }
    }

    public static class ClanRankHelper
    {
        /// <summary>
        /// Declared in the same order as the tabs, because the tab index is cast straight to this
        /// enum.
        /// </summary>
        public enum ClanMemberRank
        {
            Leader,
            Deputy,
            Procurator,
            Elite,
            Attacker,
            Defender,
            Staff,
            Recruit,
            Trainee
        }

        /// <summary>
        /// Maps each tab rank to the rank id used by member data; TabIndexOnChange compares each
        /// member's RankId against the result.
        /// </summary>
        public static Dictionary<ClanMemberRank, AllianceMemberRankId> Ranks = new Dictionary<ClanMemberRank, AllianceMemberRankId>
        {
            { ClanMemberRank.Leader, AllianceMemberRankId.Leader },
            { ClanMemberRank.Deputy, AllianceMemberRankId.Deputy },
            { ClanMemberRank.Procurator, AllianceMemberRankId.Procurator },
            { ClanMemberRank.Elite, AllianceMemberRankId.Elite },
            { ClanMemberRank.Attacker, AllianceMemberRankId.Attacker },
            { ClanMemberRank.Defender, AllianceMemberRankId.Defender },
            { ClanMemberRank.Staff, AllianceMemberRankId.Staff },
            { ClanMemberRank.Recruit, AllianceMemberRankId.Recruit },
            { ClanMemberRank.Trainee, AllianceMemberRankId.Trainee }
        };

        /// <summary>
        /// One text key per rank id.
        /// </summary>
        public static Dictionary<AllianceMemberRankId, string> RankNames = new Dictionary<AllianceMemberRankId, string>
            {
                {AllianceMemberRankId.Leader, "tools-allianceMemberRankManager_leader"},
                {AllianceMemberRankId.Deputy, "tools-allianceMemberRankManager_deputy"},
                {AllianceMemberRankId.Procurator, "tools-allianceMemberRankManager_procurator"},
                {AllianceMemberRankId.Elite, "tools-allianceMemberRankManager_elite"},
                {AllianceMemberRankId.Attacker, "tools-allianceMemberRankManager_attacker"},
                {AllianceMemberRankId.Defender, "tools-allianceMemberRankManager_defender"},
                {AllianceMemberRankId.Staff, "tools-allianceMemberRankManager_staff"},
                {AllianceMemberRankId.Recruit, "tools-allianceMemberRankManager_recruit"},
                {AllianceMemberRankId.Trainee, "tools-allianceMemberRankManager_trainee"}
            };
    }
}
