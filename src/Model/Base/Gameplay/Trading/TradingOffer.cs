/*
 * Serializable trade offer record with short JSON keys. It holds an id, an owner, the offered and
 * the searched payloads, a map position and a time, and CalcHash hashes only Id.
 */
using System;
using Assets.Model.Base.Gameplay.Map;
using Assets.Model.Base.Gameplay.Units.Payloads;
using Json;

namespace Assets.Model.Base.Gameplay.Trading
{
    public class TradingOffer
    {
        public TradingOffer() {}

        [Json(name: "i")] public long Id;

        [Json(name: "u")] public long UserId;

        [Json(name: "o")] public TradingPayload OfferInfo;

        [Json(name: "s")] public TradingPayload SearchInfo;

        [Json(name: "m")] public MapPos MapPos;

        [Json(name: "t")] public DateTime Time;

        public int CalcHash()
        {
            return Id.GetHashCode();
        }
    }
}
