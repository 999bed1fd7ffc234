/*
 * Groups trophy view-model types. It holds a rating category enum with fixed values 0 to 3, and a
 * value struct that pairs a TrophiesHelper display mode with display flags. It also holds a trophy
 * type enum whose members take their values from TrophyHelper.Types.
 */
using Assets.Model.Base.Common.Misc;

namespace Assets.ViewModel.Base.Forms.Questinfo
{
    public static class Trophies
    {
        /// <summary>
        /// Explicit values keep each member's integer fixed even if the members are reordered.
        /// </summary>
        public enum RatingTypes
        {
            RatingPointsAttacker = 0,
            RatingPointsDefender = 1,
            RatingPointsRobber = 2,
            RatingPointsRaids = 3
        }
        /// <summary>
        /// A plain value type with public fields, so a default instance has the zero-valued Mode
        /// and every flag false.
        /// </summary>
        public struct SourceDependedParameters
        {
            public TrophiesHelper.RewardDisplayMode Mode;
            public bool UserHasAllWorkers, SwapValueAndCount, ShowCount, ShowDescription, ShowTitleWithoutCount, Trimmed;
        }
        /// <summary>
        /// Each member equals its TrophyHelper.Types value, so casting between the two enums keeps
        /// the meaning.
        /// </summary>
        public enum Types
        {
            Resources = (int) TrophyHelper.Types.Resources,
            Experience = (int) TrophyHelper.Types.Experience,
            Troops = (int) TrophyHelper.Types.Troops,
            Item = (int) TrophyHelper.Types.Item,
            Crystals = (int) TrophyHelper.Types.Crystals,
            GlobalQuestBonus = (int) TrophyHelper.Types.GlobalQuestBonus,
            Antifact = (int) TrophyHelper.Types.Antifact,
            Antigen = (int) TrophyHelper.Types.Antigen
        }
    }
}
