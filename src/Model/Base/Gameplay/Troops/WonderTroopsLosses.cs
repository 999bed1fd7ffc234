using Json;

namespace Assets.Model.Base.Gameplay.Troops
{
    /// <summary>
    /// Losses from a battle at a wonder, kept apart from the other losses because the alliance
    /// holding that wonder may give a resurrection discount.
    /// </summary>
    public class WonderTroopsLosses
    {
        [Json("l")]
        public TroopsLosses TroopsLosses;

        [Json("a")]
        public long? WonderBattleLossesAllianceId;

        public int CalcHash()
        {
            var hash = TroopsLosses != null ? TroopsLosses.LossesDate.GetHashCode() * 397 ^ TroopsLosses.ExpirationDate.GetHashCode() : 0;
            return hash * 397 ^ WonderBattleLossesAllianceId.GetHashCode();
        }
    }
}
