/*
 * Maps a training queue type to the troop group it trains and reads that group's sprite name or
 * localized name. Both public methods go through ToGroup, so a queue type it does not list gives
 * null for the sprite and an empty string for the name.
 */
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;

namespace Assets.Model.Base.Gameplay.Troops
{
    /// <summary>
    /// A training queue shows as the troop group it trains.
    /// </summary>
    public static class TroopsQueueTypeIdExt
    {
        public static string ToSprite(this TroopsQueueTypeId queueType)
        {
            var group = ToGroup(queueType);
            return group.HasValue ? group.Value.GetSpriteName() : null;
        }

        /// <summary>
        /// Empty for a queue that trains no troop group.
        /// </summary>
        public static string ToLocalizedName(this TroopsQueueTypeId queueType)
        {
            var group = ToGroup(queueType);
            return group.HasValue ? group.Value.GetLocalizedName() : string.Empty;
        }

        /// <summary>
        /// Returns a nullable group so that queue types the switch does not list, which fall to
        /// default, can be told apart from a real group.
        /// </summary>
        static TroopsGroupId? ToGroup(TroopsQueueTypeId queueType)
        {
            switch (queueType)
            {
                case TroopsQueueTypeId.Infantry:
                    return TroopsGroupId.Infantry;
                case TroopsQueueTypeId.Artillery:
                    return TroopsGroupId.Artillery;
                case TroopsQueueTypeId.Armoured:
                    return TroopsGroupId.Armoured;
                case TroopsQueueTypeId.Aerospace:
                    return TroopsGroupId.Aerospace;
                default:
                    return null;
            }
        }
    }
}
