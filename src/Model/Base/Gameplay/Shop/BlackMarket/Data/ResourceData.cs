/*
 * Payload records that BlackMarketItem references, one for each kind of effect it can carry. Each
 * maps its fields to short JSON keys and holds no logic. Nullable ints read as null when their key
 * is absent, which keeps absent apart from zero. DiscardSkillsData and SlotActivatorData have no
 * fields at all.
 */
using Assets.Model.Base.Gameplay.Common;
using Json;

namespace Assets.Model.Base.Gameplay.Shop.BlackMarket.Data
{
    public class ResourceData
    {
        [JsonAttribute("r")]
        public Resources Resources;
        /// <summary>
        /// FromLevel and ToLevel are nullable, so either bound can be absent independently.
        /// </summary>
        [JsonAttribute("f")]
        public int? FromLevel;
        [JsonAttribute("t")]
        public int? ToLevel;
    }

    public class ResourceBoostData
    {
        [JsonAttribute("r")]
        public Resources Resources;
        /// <summary>
        /// Duration is a double in seconds, so fractions of a second can be stored.
        /// </summary>
        [JsonAttribute("d")]
        public double DurationSeconds;
    }

    public class BoostData
    {
        [JsonAttribute("d")]
        public double TimeSeconds;
        [JsonAttribute("p")]
        public double SpeedUpCoeficient;
        [JsonAttribute("s")]
        public bool ApplicableForSupportTroops;
    }

    public class ChestData
    {
        /// <summary>
        /// GemLevelFrom and GemLevelTo form a range, with GemCount as a separate amount.
        /// </summary>
        [JsonAttribute("f")]
        public int GemLevelFrom;
        [JsonAttribute("t")]
        public int GemLevelTo;
        [JsonAttribute("c")]
        public int GemCount;
    }

    public class GemRemovalData
    {
        [JsonAttribute("f")]
        public int GemLevelFrom;
        [JsonAttribute("t")]
        public int GemLevelTo;
    }

    public class VipActivatorData
    {
        [JsonAttribute("d")]
        public double DurationSeconds;
        /// <summary>
        /// Both level bounds are nullable and can be left out one at a time.
        /// </summary>
        [JsonAttribute("l")]
        public int? MinLevel;
        [JsonAttribute("h")]
        public int? MaxLevel;
    }

    public class VipPointsData
    {
        [JsonAttribute("p")]
        public int Points;
    }

    public class UpdateSectorData
    {
        [JsonAttribute("t")]
        public UpdateSectorType Type;
    }

    /// <summary>
    /// No fields, so this type carries no data of its own.
    /// </summary>
    public class DiscardSkillsData
    {
    }

    public class AdditionalRobberyData
    {
        [JsonAttribute("a")]
        public int AdditionalRobbery;
    }

    /// <summary>
    /// No fields, so this type carries no data of its own.
    /// </summary>
    public class SlotActivatorData
    {
    }

    public class ConstructionPointsData
    {
        [JsonAttribute("a")]
        public int ConstructionPoints;
    }

    public class StaticBonusPackData
    {
        [JsonAttribute("i")]
        public int PackId;
    }
}
