/*
 * Claims the bonus of one alliance achievement. Validate compares the user's local achievement
 * list with the current alliance first.
 */
using System.Linq;
using Assets.Model.Base.Common.Analytics;
using Assets.Model.Base.Common.Errors;
using Assets.Model.Base.Gameplay.Achievements;
using Assets.Model.Base.Network.GameServer;

namespace Assets.Model.Base.Gameplay.Alliances.Commands
{
    public class AllianceAchievementApplyBonusCmd : UserEditCmd<AllianceAchievementTypeId, Void>
    {
        public AllianceAchievementApplyBonusCmd(AllianceAchievementTypeId typeId)
        {
            EventCategory = EventCategory.Alliance;
            Init("AllianceAchievement.ApplyBonus", typeId);    
        }
        
        protected override void Validate(UserReadContext user, AllianceAchievementTypeId input)
        {
            // When the user has no achievement list, no local check is made and the request goes
            // to the server unchecked.
            if (user.Stats.AllianceAchievements != null)
            {
                var alliAchievement = user.Stats.AllianceAchievements.FirstOrDefault(a => a.TypeId == input);
                // Rejected when the achievement is unknown, the user has no alliance, or it was
                // completed in another alliance. Example: completed in alliance 12 while the user
                // is now in 15 fails.
                if (alliAchievement == null ||
                    !user.Alliance.UserInAlliance ||
                    alliAchievement.CompletedAllianceId != user.Alliance.Id)
                {
                    throw new ClientLogicException(ErrorCode.Alliance_CannotTakeAchievementBonus,
                        "Cannot get bonus");
                }
            }
        }
    }
}
