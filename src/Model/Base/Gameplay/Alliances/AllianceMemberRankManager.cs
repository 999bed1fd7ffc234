/*
 * Maps an alliance member rank to the key of its localized display name, returning an empty string
 * for any rank the switch doesn't list.
 */
namespace Assets.Model.Base.Gameplay.Alliances
{
    using Assets.Model.Base.Gameplay.Alliances.Data;

    public class AllianceMemberRankManager
    {
        public string GetRankNameKey(AllianceMemberRankId rank)
        {
            // Ranks with no case keep this empty string as the result.
            var s = string.Empty;

            switch (rank)
            {
                // Keys are fixed strings that must match the localization entries exactly,
                // separator characters included.
                case AllianceMemberRankId.Leader: s = "tools-allianceMemberRankManager_leader";
                    break;

                case AllianceMemberRankId.Deputy: s = "tools-allianceMemberRankManager_deputy";
                    break;

                case AllianceMemberRankId.Procurator: s = "tools-allianceMemberRankManager_procurator";
                    break;

                case AllianceMemberRankId.Elite: s = "tools-allianceMemberRankManager_elite";
                    break;

                case AllianceMemberRankId.Diplomat: s = "tools-allianceMemberRankManager-diplomat";
                    break;

                case AllianceMemberRankId.Intelligence: s = "tools-allianceMemberRankManager-intelligence";
                    break;

                case AllianceMemberRankId.Attacker: s = "tools-allianceMemberRankManager_attacker";
                    break;

                case AllianceMemberRankId.Defender: s = "tools-allianceMemberRankManager_defender";
                    break;

                case AllianceMemberRankId.Staff: s = "tools-allianceMemberRankManager_staff";
                    break;

                case AllianceMemberRankId.Recruit: s = "tools-allianceMemberRankManager_recruit";
                    break;

                case AllianceMemberRankId.Trainee: s = "tools-allianceMemberRankManager_trainee";
                    break;
            }

            return s;
        }
    }
}
