/*
 * Per-user black market counters kept in step with another copy through IUpdatable. Update
 * replaces every field with the other instance's values. The dictionary is assigned by reference,
 * so both instances share one dictionary afterwards. CalcHash combines the five purchase counters
 * and the dictionary entries, but it leaves LastItemId out. As a result, two copies that differ
 * only in LastItemId hash the same.
 */
using System.Collections.Generic;
using Assets.Model.Base.Gameplay.Shop.BlackMarket.Data;
using Json;

namespace Assets.Model.Base.Gameplay.Shop.BlackMarket
{
    // аддон данных интендантской по юзеру
    public class UserBlackMarketData : IUpdatable<UserBlackMarketData>
    {
        // id последнего добавленного товара
        [JsonAttribute("l")]
        public long LastItemId;

        // количество покупок стратегических войск в день
        [JsonAttribute("sc")]
        public int StrategyTroopsPurchasesCount;

        // количество покупок войск в день
        [JsonAttribute("tc")]
        public int TroopsPurchasesCount;

        // количество покупок чертежей в день
        [JsonAttribute("dc")]
        public int DrawingsPurchasesCount;

        // количество покупок построек в день
        [JsonAttribute("bc")]
        public int BuildingsPurchasesCount;

        // количество покупок вместительности каравана
        [JsonAttribute("cc")]
        public int CaravansCapacityPurchasesCount;

        // id типа постройки -> количество покупок
        [JsonAttribute("a")]
        public Dictionary<int, int> BoughtCountBySceneObjectTypeId;

        #region IUpdatable implementation

        /// <summary>
        /// Copies all seven fields, LastItemId included, even though the hash ignores it.
        /// </summary>
        public void Update(UserEditContext user, UserBlackMarketData other)
        {
            LastItemId = other.LastItemId;
            StrategyTroopsPurchasesCount = other.StrategyTroopsPurchasesCount;
            TroopsPurchasesCount = other.TroopsPurchasesCount;
            DrawingsPurchasesCount = other.DrawingsPurchasesCount;
            BuildingsPurchasesCount = other.BuildingsPurchasesCount;
            CaravansCapacityPurchasesCount = other.CaravansCapacityPurchasesCount;
            // A reference copy: changing the dictionary through either object changes it for both,
            // and a null from other makes this one null.
            BoughtCountBySceneObjectTypeId = other.BoughtCountBySceneObjectTypeId;
        }

        public int CalcHash()
        {
            unchecked
            {
                // The counters enter in a fixed order, so swapping two different counter values
                // changes the hash.
                int hash = StrategyTroopsPurchasesCount;
                hash = (hash * 397) ^ TroopsPurchasesCount;
                hash = (hash * 397) ^ DrawingsPurchasesCount;
                hash = (hash * 397) ^ BuildingsPurchasesCount;
                hash = (hash * 397) ^ CaravansCapacityPurchasesCount;
                // Each entry hashes as Key*397 XOR Value; key 2 with value 3 gives 794 XOR 3 =
                // 793. UpdatableUtils.CalcHash combines the entry hashes.
                hash = (hash * 397) ^ UpdatableUtils.CalcHash(BoughtCountBySceneObjectTypeId, kvp => (kvp.Key * 397) ^ kvp.Value);
                return hash;
            }
        }

        #endregion
    }
}
