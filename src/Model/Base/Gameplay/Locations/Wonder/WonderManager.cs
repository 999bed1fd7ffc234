using Assets.Model.Base.Gameplay.EntityEffects.Data;
using Assets.Model.Base.Gameplay.Locations.Notes;

namespace Assets.Model.Base.Gameplay.Locations.Wonder
{
    /// <summary>
    /// Texts and times shown for wonders and the bonuses their holders give.
    /// </summary>
    public class WonderManager
    {
        /// <summary>
        /// Localization key naming the troops a wonder bonus applies to; all troops when the
        /// bonus has no filter.
        /// </summary>
        public static string GetWonderBonusTroopsType(TroopsFilterId? troopsFilterId)
        {
            return "wonderBonus_troops_" + (troopsFilterId ?? TroopsFilterId.AllTroops);
        }

        /// <summary>
        /// Localization key of a wonder bonus description, with {0} for the troops it applies
        /// to when it has a filter.
        /// </summary>
        public static string GetWonderBonusDescription(EntityStatKindId stat, TroopsFilterId? troopsFilterId)
        {
            return troopsFilterId.HasValue ? "wonderBonus_" + stat + "_troops" : "wonderBonus_" + stat;
        }

        /// <summary>
        /// Seconds the current holder has held the wonder; 0 when nobody holds it.
        /// </summary>
        public static double GetOccupationTime(LocationNote wonder)
        {
            if (wonder == null || wonder.OccupationStartTime == null)
                return 0;
            var seconds = (AppModel.ServerTime.UtcNow - wonder.OccupationStartTime.Value).TotalSeconds;
            return seconds > 0 ? seconds : 0;
        }
    }
}
