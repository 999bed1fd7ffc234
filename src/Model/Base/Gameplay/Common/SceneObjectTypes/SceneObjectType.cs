/*
 * A library object type whose category follows from which info blocks are non-null: building,
 * troop, technology, drawing, artifact, gem or hero skill data, each read from JSON under its
 * short key. The Is properties test those blocks for null. IconName picks an icon by checking the
 * drawing block first, then the artifact block, then the troops block, and falls back to a fixed
 * default icon. Nothing here stops several blocks from being set at once, so the order of those
 * checks matters.
 */
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;
using Json;

namespace Assets.Model.Base.Gameplay.Common.SceneObjectTypes
{
    /// <summary>Тип объекта (живет в библиотеке и не меняется).</summary>
    public class SceneObjectType
    {
        /// <summary>
        /// Building type ids by the names some callers use; the values are those of
        /// BuildingTypeId. The clicker buildings are the ore buildings, the defence towers the
        /// detectors and turrets, the unit shop the barracks.
        /// </summary>
        public const int Headquarters = BuildingTypeId.BuildingIdSenate;
        public const int EmbassyMerkator = BuildingTypeId.BuildingIdConsulate;
        public const int ResourceBuildingUran = BuildingTypeId.BuildingIdUraniumMine;
        public const int ResourceBuildingTitanium = BuildingTypeId.BuildingIdTitaniumShaft;
        public const int ClickerBuilding = BuildingTypeId.BuildingIdHousingEstateOre;
        public const int ClickerBuildingUran = BuildingTypeId.BuildingIdUraniumOre;
        public const int ClickerBuildingTitanium = BuildingTypeId.BuildingIdTitaniumOre;
        public const int BarrierTower = BuildingTypeId.BuildingIdDetectors;
        public const int MamaLane = BuildingTypeId.BuildingIdGunTurrets;
        public const int RocketTower = BuildingTypeId.BuildingIdMissileTurrets;
        public const int IndustrialSyndicate = BuildingTypeId.BuildingIdIndustrialSyndicate;
        /// <summary>
        /// MineRig and Radar both equal BuildingIdIndustrialRadar, so they compare equal and can't
        /// both be case labels in one switch.
        /// </summary>
        public const int MineRig = BuildingTypeId.BuildingIdIndustrialRadar;
        public const int Bunker = BuildingTypeId.BuildingIdBunker;
        public const int LifeTower = BuildingTypeId.BuildingIdHospital;
        public const int ExtractorRig = BuildingTypeId.BuildingIdExtractorRig;
        public const int Unitshop = BuildingTypeId.BuildingIdBarracks;
        public const int Radar = BuildingTypeId.BuildingIdIndustrialRadar;
        public const int GatewayTrade = BuildingTypeId.BuildingIdTradeGate;

        [JsonAttribute("i")]
        public int Id;

        [JsonAttribute("n")]
        public LocalizedText Name;
        [JsonAttribute("d")]
        public LocalizedText Description;
        [JsonAttribute("e")]
        public LocalizedText DescriptionExteneded;

        /// <summary>
        /// Graphics and sale data are not tested by any Is property, so they don't decide the
        /// category.
        /// </summary>
        [JsonAttribute("gi")]
        public GraphicsTypeInfo GraphicsInfo;
        [JsonAttribute("si")]
        public SaleableTypeInfo SaleableInfo;


        [JsonAttribute("bi")]
        public BuildingTypeInfo BuildingInfo;

        [JsonAttribute("ti")]
        public TroopsTypeInfo TroopsInfo;
        [JsonAttribute("ci")]
        public TechnologyTypeInfo TechnologyInfo;
        [JsonAttribute("di")]
        public DrawingTypeInfo DrawingInfo;
        [JsonAttribute("ai")]
        public ArtifactTypeInfo ArtifactInfo;

        [JsonAttribute("mi")]
        public GemTypeInfo GemInfo;

        [JsonAttribute(".hi")]
        public HeroSkillTypeInfo HeroSkillInfo;

        public bool IsTechnology 
        { 
            get { return TechnologyInfo != null; }
        }

        public bool IsBuilding 
        {
            get { return BuildingInfo != null; } 
        }

        public bool IsTroop
        {
            get { return TroopsInfo != null; }
        }

        /// <summary>
        /// A strategist is a troop type whose TroopsInfo also carries SupportParameters. IsTroop is
        /// checked first, so a missing TroopsInfo gives false instead of a null dereference.
        /// </summary>
        public bool IsStrategist
        {
            get { return IsTroop && TroopsInfo.SupportParameters != null; }
        }

        public bool IsGem
        {
            get { return GemInfo != null; }
        }

        public bool IsHeroSkill { get { return HeroSkillInfo != null; } } 

        /// <summary>
        /// The order of checks decides the icon when several blocks are set: a type with both
        /// drawing and troops data shows the drawing icon. For troops, the icon comes from
        /// TroopsKindIdExt.GetIconName, which throws for kinds other than Attacking, Defensive and
        /// Recon.
        /// </summary>
        public string IconName
        {
            get
            {
                if (DrawingInfo != null)
                {
                    return "tdru_item_drawing_subicon";
                }
                if (ArtifactInfo != null)
                {
                    return "TDRu_artifact_ico";
                }
                if (TroopsInfo != null)
                {
                    return TroopsInfo.KindId.GetIconName();
                }
                return "icon_star_exp";
            }
        }
    }
}
