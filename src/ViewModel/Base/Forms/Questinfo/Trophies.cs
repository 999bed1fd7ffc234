using Assets.Model.Base.Gameplay.Logical;
using Assets.ViewModel.Base.Common.Buttons;

namespace Assets.ViewModel.Base.Forms.Questinfo
{
    public static class Trophies
    {
        /// <summary>
        /// Explicit values, so numeric data stays stable if members are reordered.
        /// </summary>
        public enum RatingTypes
        {
            RatingPointsAttacker = 0,
            RatingPointsDefender = 1,
            RatingPointsRobber = 2,
            RatingPointsRaids = 3
        }
        /// <summary>
        /// Per-source display options for a reward entry.
        /// </summary>
        public struct SourceDependedParameters
        {
            public TrophiesHelper.RewardDisplayMode Mode;
            public bool UserHasAllWorkers, SwapValueAndCount, ShowCount, ShowDescription, ShowTitleWithoutCount, Trimmed;
        }
        /// <summary>
        /// Each member equals its ResourceTypes value, so casting between the two enums keeps the
        /// meaning.
        /// </summary>
        public enum Types
        {
            Resources = ResourceTypes.Resource,
            Experience = ResourceTypes.Experience,
            Troops = ResourceTypes.Troop,
            Item = ResourceTypes.InventoryItem,
            Crystals = ResourceTypes.Crystal,
            GlobalQuestBonus = ResourceTypes.GlobalQuestBonus,
            Antifact = ResourceTypes.Antifact,
            Antigen = ResourceTypes.Antigen
        }
    }
}
