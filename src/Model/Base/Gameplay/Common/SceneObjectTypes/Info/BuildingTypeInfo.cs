/*
 * Describes a building type read from JSON: its group, optional defensive and slot kinds, height,
 * flags for breaking, repair, deletion, boosting and cancelling, and one BuildingLevelInfo per
 * level. The Is properties are all derived from GroupId alone, so changing a type's group changes
 * every one of them together.
 */
using Json;

namespace Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info
{
    public class BuildingTypeInfo : ILeveledTypeInfo<BuildingLevelInfo>
    {
        [JsonAttribute("g")]
        public BuildingGroupId GroupId;

        [JsonAttribute("k")]
        public DefensiveKind? DefensiveKind;

        [JsonAttribute("s")]
        public SlotKindId? SlotKind;

        [JsonAttribute("h")]
        public int Height;

        [JsonAttribute("b")]
        public bool CanBeBroken;

        [JsonAttribute("r")]
        public bool CanRepair;

        [JsonAttribute("o")]
        public bool CanRepairedByOwnerOnly;

        [JsonAttribute("d")]
        public bool CanBeDeleted;

        [JsonAttribute("n")]
        public bool BoostIsNotAllowed; //можно ли ускорить постройку здания (вылазки на боссов например)

        [JsonAttribute("c")]
        public bool CancelIsNotAllowed; //отмена постройки

        [JsonAttribute("l")]
        public bool NotApplyBonusForBuilding; // building income does not dependant on administration level

        /// <summary>
        /// Element 0 is level 1. Read it through LeveledTypeInfoExtensions.GetLevelInfo, which
        /// returns null outside 1..Length.
        /// </summary>
        [JsonAttribute("lc")]
        public BuildingLevelInfo[] LevelInfos { get; set; }

        /// <summary>
        /// True for NoGroup, Military, Resource and BlackMarket. Administrative, Defensive and the
        /// decor groups are excluded, so IsFunctional is never true together with IsAdministrative,
        /// IsDefensive or IsDecor.
        /// </summary>
        public bool IsFunctional
        {
            get
            {
                return (GroupId == BuildingGroupId.NoGroup || GroupId == BuildingGroupId.Military ||
                    GroupId == BuildingGroupId.Resource || GroupId == BuildingGroupId.BlackMarket);
            }
        }

        public bool IsMilitary
        {
            get { return GroupId == BuildingGroupId.Military; }
        }

        public bool IsResource
        {
            get { return GroupId == BuildingGroupId.Resource; }
        }

        public bool IsAdministrative
        {
            get { return GroupId == BuildingGroupId.Administrative; }
        }

        public bool IsDefensive
        {
            get { return GroupId == BuildingGroupId.Defensive; }
        }

        /// <summary>
        /// True for any of the four decor groups, whether placed on land, sectors, walls or sectors
        /// and walls.
        /// </summary>
        public bool IsDecor
        {
            get
            {
                return
                    GroupId == BuildingGroupId.DecorForLand || GroupId == BuildingGroupId.DecorForSector ||
                    GroupId == BuildingGroupId.DecorForSectorAndWalls || GroupId == BuildingGroupId.DecorForWalls;
            }
        }
    }
}
