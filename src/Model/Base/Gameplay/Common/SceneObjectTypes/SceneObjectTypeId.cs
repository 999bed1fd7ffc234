namespace Assets.Model.Base.Gameplay.Common.SceneObjectTypes
{
    /// <summary>
    /// Scene object type ids by the names some callers use; the values are those of
    /// BuildingTypeId.
    /// </summary>
    public static class SceneObjectTypeId
    {
        public const int BioReactor = BuildingTypeId.BuildingIdBioreactor;
        public const int BlackMarket = BuildingTypeId.BuildingIdBlackMarket;
        public const int TradeGateway = BuildingTypeId.BuildingIdTradeGate;
    }
}
