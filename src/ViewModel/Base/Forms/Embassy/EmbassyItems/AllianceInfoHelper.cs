/*
 * Builds the localized text lines for the consulate's alliance info: occupied territory, points
 * for territory, the achievement rating bonus and influence from achievements. Territory values
 * are rounded to two decimals before the ceiling is taken. The rating bonus percent comes from
 * AllianceAchievementHelper.GetRatingBonus. A line with nothing to show becomes an empty string.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Assets.Model.Base;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Alliances.Data;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;
using Assets.Model.Base.Gameplay.Static;

namespace Assets.ViewModel.Base.Forms.Embassy.EmbassyItems
{
    public class AllianceInfoHelper
    {
        public static string GetAllianceOccupiedTerritoryString(double val, bool showTitle = true)
        {
            // Rounding first keeps floating noise from raising the ceiling. For example, 1499.004
            // rounds to 1499.0 and stays 1499, where a bare ceiling would give 1500.
            var distance = Math.Ceiling(Math.Round(val, 2));
                
            var distanceK = Math.Round(distance / 1000, 1);

            // The thousands format is used only above 1. For example, 1499 gives distanceK 1.5 and
            // the "kk" text, while 800 gives 0.8 and the "k" text with 800.
            string formated = distanceK > 1
                ? string.Format(Localizer.Instance.Localize("forms-formConsulate_groupMyAlliance_distance_kk"), distanceK)
                : string.Format(Localizer.Instance.Localize("forms-formConsulate_groupMyAlliance_distance_k"), distance);

            string reallyFormated = showTitle
                ? string.Format(Localizer.Instance.Localize("forms-formConsulate_groupMyAlliance_distance"), formated)
                : formated;

            // With a title, zero territory yields an empty string; without a title, the formatted
            // value is returned even for zero.
            return distance > 0 || !showTitle ? reallyFormated : string.Empty;
        }

        public static string GetUserPointsForTerrytoryString(UserReadContext user)
        {
            var distance = Math.Ceiling(Math.Round(user.Alliance.Towers.OccupiedTeritoryPure, 2));
            return GetPointsForTerrytoryString(distance);
        }

        public static string GetPointsForTerrytoryString(double territory)
        {
            return territory > 0
                ? string.Format("{0} {1}", Localizer.Instance.Localize("controls-allianceAchievementBonus-pointsForTerritory"), Math.Ceiling(Math.Round(territory, 2)).ToString(CultureInfo.InvariantCulture))
                : string.Empty;
        }

        public static string GetBonusForAchievementsString(double territory, long allianceId)
        {
            // bonusK is a percent, so territory 2000 with bonusK 8 gives a bonus of 160.
            double bonusK = AllianceAchievementHelper.GetRatingBonus(AppModel.AllianceNotes[allianceId].CompletedAchievementLevels);
            double bonus = Math.Round((territory * bonusK)/100);
            return bonusK > 0 && bonus > 0
                ? string.Format(Localizer.Instance.Localize("controls-allianceAchievementBonus-bonusForAllianceAchievements"), bonus, bonusK)
                : string.Empty;
        }

        public static double ConvertAchievementInfluencePoints(double val)
        {
            // Each influence point from the static data counts as 45, so 2 becomes 90.
            return val*45;
        }
        public static string GetInfluenceForAchievementsString(List<AllianceAchievement> achievements)
        {
            // An empty list returns at once; a null list would throw in Any.
            if (!achievements.Any())
            {
                return string.Empty;
            }
            
            float points = 0;

            foreach (AllianceAchievement ach in achievements)
            {
                // Achievements whose type or level is missing from static data add nothing rather
                // than failing.
                var type = StaticData.Current.AllianceData.AchievementTypes.FirstOrDefault(a => a.TypeId == ach.TypeId);
                if (type == null)
                    continue;
                var levelInfo = type.GetLevelInfo(ach.Level);
                if (levelInfo == null)
                    continue;
                points += (float)ConvertAchievementInfluencePoints(levelInfo.BonusInfo.InfluencePoints);
            }

            return points > 0
                ? string.Format("{0} {1}", Localizer.Instance.Localize("controls-allianceAchievementBonus-influenceForAllianceAchievements"), points)
                : string.Empty;
        }
    }
}
