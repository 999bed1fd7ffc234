/*
 * Computes alliance achievement figures from the static alliance data. It sums the alliance rating
 * bonus from a completed-levels array, finds the next level that carries a personal user reward,
 * and decides from the user's stats whether that reward should be shown.
 */
using System;
using System.Linq;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Achievements;
using Assets.Model.Base.Gameplay.Alliances.Data;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;
using Assets.Model.Base.Gameplay.Static;

namespace Assets.ViewModel.Base.Forms.Embassy.EmbassyItems
{
    public static class AllianceAchievementHelper
    {
        /// <summary>
        /// Element i holds the completed level of achievement type i+1. Levels of zero, unknown
        /// types and disabled types are skipped, and the BonusAllianceRatingK values are summed and
        /// scaled to a percent. Example: {2,0,1} with K 0.05 at type 1 level 2 and K 0.03 at type 3
        /// level 1 gives 0.08 * 100 = 8.
        /// </summary>
        public static double GetRatingBonus(int[] levels)
        {
            if (levels == null)
            {
                return 0;
            }

            double ratingBonus = 0;

            for (int i = 0; i < levels.Length; i++)
            {
                int typeId = i + 1;

                if (levels[i] == 0)
                {
                    continue;
                }

                AllianceAchievementType techType = StaticData.Current.AllianceData.AchievementTypes.FirstOrDefault(a => (int) a.TypeId == typeId);

                if ((techType == null)
                    || ((StaticData.Current.AllianceData.DisabledAchievementTypes != null) && (StaticData.Current.AllianceData.DisabledAchievementTypes.Contains((int) techType.TypeId))))
                {
                    continue;
                }

                AllianceAchievementLevelInfo levelInfo = techType.GetLevelInfo(levels[i]);

                ratingBonus += levelInfo.BonusInfo.BonusAllianceRatingK;
            }

            return ratingBonus * 100;
        }

        /// <summary>
        /// Scans upward from level through LevelInfos.Count() inclusive. It returns the first bonus
        /// that grants skill points or troops, or null if none remains.
        /// </summary>
        public static AlianceAchievementBonusInfo GetNextUserBonus(AllianceAchievementType type, int level)
        {
            int curLvl = level;

            while (curLvl <= type.LevelInfos.Count())
            {
                AlianceAchievementBonusInfo bonus = type.GetLevelInfo(curLvl).BonusInfo;
                if ((bonus.BonusUserSkillPoints != 0) || (bonus.BonusUserTroops != null))
                {
                    return bonus;
                }
                curLvl++;
            }

            return null;
        }

        public static bool ShowPersonalReward(UserReadContext user, AllianceAchievementTypeId typeId)
        {
            // First throws when the type id is missing from static data, unlike the FirstOrDefault
            // lookup used for the user's record.
            var type = StaticData.Current.AllianceData.AchievementTypes.First(at => at.TypeId == typeId);
            AllianceAchievementForUser userAchievement = user.Stats.AllianceAchievements.FirstOrDefault(a => a.TypeId == typeId);
            if (userAchievement == null)
            {
                return false;
            }
            // Looks from the level after the last applied bonus, so the reward shows only if one
            // is still ahead and the user's record flags a bonus as not applied.
            return (GetNextUserBonus(type, userAchievement.BonusAppliedLevel + 1) != null) && userAchievement.BonusNotApplied;
        }
    }
}
