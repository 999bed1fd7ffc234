/*
 * Static definition of an item type, deserialized from JSON. The commands read KindId,
 * CanBeActivated, AutoActivate, SaleableInfo, GraphicsInfo, EffectTypeId and EffectBonus to decide
 * what is allowed and how to notify. Most payload fields are nullable or reference types and stay
 * null when an item does not grant that kind of payload.
 */
using System.Collections.Generic;
using Json;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.EntityEffects.Data;
using Assets.Model.Base.Gameplay.Troops;

namespace Assets.Model.Base.Gameplay.Items.Data
{
    public class ItemType
    {
        [JsonAttribute("i")]
        public int Id;
        [JsonAttribute("v")]
        public ItemKindId KindId;

        // Graphics
        [JsonAttribute("g")]
        public ItemGraphicsInfo GraphicsInfo;
        [JsonAttribute("s")]
        public ItemSaleableInfo SaleableInfo;

        /// <summary>
        /// When true, BuyItemCmd activates the item on purchase instead of adding it to the
        /// inventory.
        /// </summary>
        [JsonAttribute("o")]
        public bool AutoActivate;
        /// <summary>
        /// ActivateItemCmd refuses to activate an owned item unless this is true.
        /// </summary>
        [JsonAttribute("a")]
        public bool CanBeActivated;

        [JsonAttribute("e")]
        public int Weight;

        [JsonAttribute("n")]
        public ItemResourceBoostData ResourcesBoostData;
        [JsonAttribute("b")]
        public ItemBoostData BoostData;

        [JsonAttribute("r")]
        public Resources Resources;
        [JsonAttribute("t")]
        public Troops.Troops Troops;             // troops count by type
        [JsonAttribute("h")]
        public Dictionary<int, int> SubItems;    // item count by item id
        [JsonAttribute("w")]
        public int? ConstructionWorkers;        // construction worker count added
        [JsonAttribute("f")]
        public int? ArtifactId;                 // artifact obj type id
        [JsonAttribute("d")]
        public int? SkinId;                     // skin obj type id

        [JsonAttribute("et")]
        public ItemEffectTypeId? EffectTypeId;
        [JsonAttribute("ed")]
        public long? EffectDurationSeconds;
        /// <summary>
        /// For AddRaids effects, ActivateItemCmd truncates this to an int and adds it to the
        /// robbery counter, with null counting as 0.
        /// </summary>
        [JsonAttribute("ev")]
        public double? EffectBonus;

        [JsonAttribute("es")]
        public List<EntityStatEffect> StatEffects;

        [JsonAttribute("c")]
        public int? DrawingTechnology;

        [JsonAttribute(".cp")]
        public int? ConstructionItemPack;
        [JsonAttribute(".up")]
        public int? UnitUpgradeItemPack;
        [JsonAttribute(".he")]
        public int? HeroEnergy;
        [JsonAttribute(".hx")]
        public int? HeroExperience;
        [JsonAttribute(".tp")]
        public int? TechResearchItemPack;
        [JsonAttribute(".m")]
        public TroopsTypeId? Missile;

        /// <summary>
        /// True for the four resource-boost effect types. A null EffectTypeId gives false, because
        /// a lifted == against null never matches an enum value.
        /// </summary>
        [JsonSkip]
        public bool IsResourceBoost
        {
            get
            {
                return EffectTypeId == ItemEffectTypeId.ResourcesBoostMoney
                    || EffectTypeId == ItemEffectTypeId.ResourcesBoostTitanite
                    || EffectTypeId == ItemEffectTypeId.ResourcesBoostUranium
                    || EffectTypeId == ItemEffectTypeId.ResourcesBoostSilver;
            }
        }

        /// <summary>
        /// Returns only the id, so items that share an id print the same.
        /// </summary>
        public override string ToString()
        {
            return Id.ToString();
        }
    }
}
