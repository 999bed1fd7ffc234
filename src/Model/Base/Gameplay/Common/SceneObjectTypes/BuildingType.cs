namespace Assets.Model.Base.Gameplay.Common.SceneObjectTypes
{
    /// <summary>
    /// Building type ids by the names some callers use; the values are those of BuildingTypeId.
    /// </summary>
    public static class BuildingType
    {
        public const int Consulate = BuildingTypeId.BuildingIdConsulate;
        public const int TradeGate = BuildingTypeId.BuildingIdTradeGate;

        /// <summary>
        /// The top tier of the gun and missile turrets, the defense types the shop can hold back.
        /// </summary>
        public const int TRIARIA = BuildingTypeId.BuildingIdGunTurrets5;
        public const int HELIX_LAUNCHER = BuildingTypeId.BuildingIdMissileTurrets5;
    }
}
