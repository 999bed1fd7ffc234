/*
 * Daily event content kinds numbered one to nineteen without gaps: shop and black market discounts
 * first, then speed and capacity changes, then later discount and consumable entries.
 */
namespace Assets.Model.Base.Gameplay.Quests.DailyEvents.Data {
    public enum DailyEventContentId {
        /// <summary>
        /// Nothing is zero, so a default value names no kind.
        /// </summary>
        ShopTroopsDiscount = 1,
        ShopBuildingDiscount = 2,
        ShopTechnologyDiscount = 3,
        BlackMarketToopsDiscount = 4,
        BlackMarketDrawingDiscount = 5,
        ResurrectionDiscount = 6,
        ResourceBoostDiscount = 7,
        TimeBoostDiscount = 8,
        TroopsMovementSpeed = 9,
        TroopsConstructionSpeed = 10,
        CaravansSpeed = 11,
        TroopsCapacity = 12,
        CaravansCapacity = 13,
        BuildingsConstructionSpeed = 14,
        TechnologyResearchSpeed = 15,
        SectorSkinDiscount = 16,
        BlackMarketConsumables = 17,
        BlackMarketAdditionalConsumables = 18,
        BlackMarketCustomConsumablesDiscount = 19
    }
}
