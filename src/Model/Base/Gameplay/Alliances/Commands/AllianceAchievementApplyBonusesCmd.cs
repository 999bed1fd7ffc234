/*
 * Sends "AllianceAchievement.ApplyBonus" with a general AchievementTypeId. It has no local checks
 * and expects no result.
 */
using Assets.Model.Base.Common.Analytics;
using Assets.Model.Base.Gameplay.Achievements;
using Assets.Model.Base.Network.GameServer;

namespace Assets.Model.Base.Gameplay.Alliances.Commands
{
    public class AllianceAchievementApplyBonusesCmd : UserCmdNoResult<AchievementTypeId>
    {
        public AllianceAchievementApplyBonusesCmd(AchievementTypeId typeId)
        {
            EventCategory = EventCategory.Alliance;
            Init("AllianceAchievement.ApplyBonus", typeId);
        }
    }
}
