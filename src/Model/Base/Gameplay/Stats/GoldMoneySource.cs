/*
 * Describes where gold came from: a source type, counts keyed by long source ids, and an optional
 * black market item id.
 */
using System.Collections.Generic;
using Assets.Model.Base.Gameplay.Shop.BlackMarket.Data;
using Json;

namespace Assets.Model.Base.Gameplay.Stats
{
    public class GoldMoneySource
    {
        [JsonAttribute("t")] public GoldMoneySourceType Type;
        [JsonAttribute("s")] public Dictionary<long, long> CountBySourceId;
        [JsonAttribute("i")] public BlackMarketItemId? BlackMarketItemId;
    }
}
