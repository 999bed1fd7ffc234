/*
 * Gives a read view of one user's artifacts, sums the bonuses of the active ones, and computes new
 * slot layouts. The layout is one flat list of artifact ids: positions 0–5 are active slots, 6–15
 * temporary storage and 16–65 storage, where 0 marks an open slot and -1 a locked one. Every bonus
 * query starts from GetActiveArtifacts and then reads each artifact's static type info. The static
 * layout helpers copy the list they are given and return the edited copy for the caller to store.
 * The class also serves as an entity effect producer for troop and sector stats, and it offers
 * LayoutChanged as its update event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Assets.Model.Base.Common.Errors;
using Assets.Model.Base.Common.Events;
using Assets.Model.Base.Common.Logging;
using Assets.Model.Base.Gameplay.Artifacts.Data;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Common.SceneObjects;
using Assets.Model.Base.Gameplay.Common.SceneObjects.Info;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;
using Assets.Model.Base.Gameplay.EntityEffects;
using Assets.Model.Base.Gameplay.EntityEffects.Data;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Users;
using Assets.Model.Base.Gameplay.Users.Data;

namespace Assets.Model.Base.Gameplay.Artifacts
{
    public partial class ArtifactWrapperReadOnly : IEntityEffectsProducer
    {
        /// <summary>
        /// A layout entry of -1 marks a locked slot. GetEmptySlot and BuildLayoutMoveUpdate also
        /// use this value to mean that no free slot was found.
        /// </summary>
        public const int LockedArtifactSlot = -1; // Artifact slot is locked (user can't yet use artifacts), in Artifacts list
        /// <summary>
        /// A layout entry equal to 0 reads as empty, so every scan for a free slot compares against
        /// this value.
        /// </summary>
        public const int OpenArtifactSlot = 0; // Artifact slot is not bought, in Artifacts list

        //Active artifacts constants
        public const int ActiveSlots = 6; // 2 active artifacts per kind

        //Temporary storage artifacts constants
        public const int TemporarySlots = 10;

        //Default storage artifacts constants
        public const int MaxStorageSlots = 50; // Total number of storage slots

        //Ranges in layout
        public const int ActiveLowerBound = 0;
        /// <summary>
        /// The bounds chain together, so each range starts one past the end of the previous one.
        /// Changing ActiveSlots or TemporarySlots shifts every later bound.
        /// </summary>
        public const int ActiveUpperBound = ActiveLowerBound + ActiveSlots - 1; // 5

        public const int TempLowerBound = ActiveUpperBound + 1; // 6;
        public const int TempUpperBound = TempLowerBound + TemporarySlots - 1; //15;

        public const int StorageLowerBound = TempUpperBound + 1; // 16
        /// <summary>
        /// The storage range ends at 65, so a complete layout has 66 positions.
        /// </summary>
        public const int StorageUpperBound = StorageLowerBound + MaxStorageSlots - 1; //65

        //Storage general constants
        public const int TempStorageTotal = TemporarySlots + MaxStorageSlots; // 60

        /// <summary>
        /// GetEmptySlot gives each artifact kind its own pair of active slots, starting at kindId *
        /// 2.
        /// </summary>
        public const int ActiveSlotsPerKindId = 2;
        public const int StorageSlotsInitallyAvailable = 3;


        protected UserGameData GameData;
        protected UserArtifactData ArtifactData;
        protected UserWrapper Wrapper;

        /// <summary>
        /// The logger is keyed to the declaring type, which is found by reflection at load.
        /// </summary>
        protected static readonly ILog Log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// GetProducerUpdatedEvents returns this same instance, so anything subscribed to it
        /// receives the producer's layout updates.
        /// </summary>
        public UserEvent LayoutChanged = new UserEvent("Artifact.LayoutChanged");

        public ArtifactWrapperReadOnly(User user, UserWrapper userWrapper)
        {
            GameData = user.GameData.MustBeUpdatable();
            ArtifactData = user.GameData.ArtifactData.MustBeUpdatable();
            Wrapper = userWrapper;
        }

        /// <summary>
        /// Returns the dictionary held by ArtifactData itself, so changes made through it change
        /// the user's data.
        /// </summary>
        public Dictionary<long, SceneObject> Artifacts
        {
            get { return ArtifactData.Artifacts; }
        }

        public List<long> ArtifactsLayout
        {
            get { return ArtifactData.ArtifactsLayout; }
        }

        public int StorageSlotsBought
        {
            get { return ArtifactData.StorageSlotsBought; }
        }

        public int StorageSlotsAvailable
        {
            get { return ArtifactData.StorageSlotsAvailable; }
        }

        public int ActiveSlotsBought
        {
            get { return ArtifactData.ActiveSlotsBought; }
        }

        /// <summary>
        /// Selection uses each artifact's own StorageId, not its position in the layout. If more
        /// artifacts are marked Active than MaxActiveArtifactsNumber allows, the dictionary's
        /// enumeration order decides which ones are kept.
        /// </summary>
        public List<SceneObject> GetActiveArtifacts()
        {
            List<SceneObject> activeArtifactsGuids = Artifacts.Values
                .Where(a => a.ArtifactInfo.StorageId == ArtifactStorageId.Active)
                .Take(StaticData.Current.ArtifactData.MaxActiveArtifactsNumber)
                .ToList();

            return activeArtifactsGuids;
        }

        public SceneObject GetArtifact(long id)
        {
            // The indexer throws KeyNotFoundException for an unknown id. GetArtifactKindById
            // instead logs a warning and returns null.
            return Artifacts[id];
        }

        /// <summary>
        /// Each lookup step (container entry, null entry, static type, artifact type info) logs a
        /// warning and returns null if it fails, so callers get null and no exception.
        /// </summary>
        public ArtifactKindId? GetArtifactKindById(long id)
        {
            if (!Artifacts.ContainsKey(id))
            {
                Log.WarnFormat("Artifact not found in container id:{0}", id);
                return null;
            }
            SceneObject so = Artifacts[id];
            if (so == null)
            {
                Log.WarnFormat("Artifact in container is null id:{0}", id);
                return null;
            }
            SceneObjectType type = StaticData.GetObjectType(so.TypeId);
            if (type == null)
            {
                Log.WarnFormat("Scene object not found for Artifact id:{0}", id);
                return null;
            }
            var typeInfo = type.ArtifactInfo;
            if (typeInfo == null)
            {
                Log.WarnFormat("ArtifactTypeInfo not found for Artifact id:{0}", id);
                return null;
            }
            return typeInfo.KindId;
        }

        /// <summary>
        /// Adds each active artifact's ResourcesMiningBonus into one Resources value and skips
        /// artifacts that have none. With no active artifacts the result is a fresh, empty
        /// Resources.
        /// </summary>
        public Resources GetResourceMiningBonus()
        {
            var total = new Resources();
            foreach (var artifact in GetActiveArtifacts())
            {
                var bonus = artifact.Type.ArtifactInfo.ResourcesMiningBonus;
                if (bonus != null)
                {
                    total.Add(bonus);
                }
            }
            return total;
        }

        public double GetResourcesConsumptionBonus()
        {
            return GetBonuses(o => o.ResourcesConsumptionBonus);
        }

        public double GetSectorDefenseBonus()
        {
            return GetBonuses(o => o.SectorDefenseBonus);
        }

        public double GetSectorIntelligenceDefenseBonus()
        {
            return GetBonuses(o => o.SectorIntelligenceDefenseBonus);
        }

        public double GetTechnologyResearchSpeedBonus()
        {
            return GetBonuses(o => o.TechResearchSpeedBonus);
        }

        /// <summary>
        /// Adds up the selected bonus over the active artifacts and ignores nulls. For example,
        /// bonuses of 0.1, null and 0.05 give 0.15. With no active artifacts the result is 0.0.
        /// </summary>
        public double GetBonuses(Func<ArtifactTypeInfo, double?> selector)
        {
            double total = 0.0;

            var activeArtifacts = GetActiveArtifacts();
            foreach (var artifact in activeArtifacts)
            {
                var bonus = selector(artifact.Type.ArtifactInfo);
                if (bonus.HasValue)
                {
                    total += bonus.Value;
                }
            }

            return total;
        }

        /// <summary>
        /// Troops Bonuses are calculated only for the specific types provided in the list(if provided)
        /// </summary>
        /// <param name="typeIds">List of Troop type ids (optional)</param>
        public Dictionary<int, ArtifactTypeInfo> GetBonusesByAffectedTypes(IEnumerable<int> typeIds = null)
        {
            // Duplicates stay in the list, so two active artifacts of the same type each add their
            // bonus.
            var artifactTypesId = GetActiveArtifacts().Select(o => o.TypeId).ToList();

            return GetBonusesByAffectedTypes(artifactTypesId, typeIds);
        }

        /// <summary>
        /// Sums the troop bonuses of the given artifact types for each troop type they affect.
        /// An artifact without AffectedTypes affects every troop type in typeIds; with typeIds
        /// null, only the types the artifacts name are listed.
        /// </summary>
        public static Dictionary<int, ArtifactTypeInfo> GetBonusesByAffectedTypes(IEnumerable<int> artifactTypeIds, IEnumerable<int> typeIds)
        {
            // Worked example: artifact A has AffectedTypes {1,2} and attack 0.1, and artifact B
            // has no AffectedTypes and attack 0.2. With typeIds {1,3}, A adds to type 1 only and B
            // adds to both, giving 1→0.3 and 3→0.2. With typeIds null, A fills types 1 and 2 with
            // 0.1 and B is skipped.
            var result = new Dictionary<int, ArtifactTypeInfo>();
            foreach (var artifactTypeId in artifactTypeIds)
            {
                var sot = StaticData.GetObjectType(artifactTypeId);
                var info = sot != null ? sot.ArtifactInfo : null;
                if (info == null)
                    continue;

                var affected = typeIds ?? info.AffectedTypes;
                if (affected == null)
                    continue;

                foreach (var typeId in affected)
                {
                    if (info.AffectedTypes != null && !info.AffectedTypes.Contains(typeId))
                        continue;

                    ArtifactTypeInfo sum;
                    // A sum entry is created the first time a troop type is reached, and later
                    // artifacts add into that same object.
                    if (!result.TryGetValue(typeId, out sum))
                        result.Add(typeId, sum = new ArtifactTypeInfo());

                    sum.AttackBonus = AddBonus(sum.AttackBonus, info.AttackBonus);
                    sum.DefenseBonus = AddBonus(sum.DefenseBonus, info.DefenseBonus);
                    sum.IntelligenceBonus = AddBonus(sum.IntelligenceBonus, info.IntelligenceBonus);
                    sum.MovementSpeedBonus = AddBonus(sum.MovementSpeedBonus, info.MovementSpeedBonus);
                    sum.CarryingCapacityBonus = AddBonus(sum.CarryingCapacityBonus, info.CarryingCapacityBonus);
                    sum.PriceBonus = AddBonus(sum.PriceBonus, info.PriceBonus);
                }
            }

            return result;
        }

        /// <summary>
        /// Keeps "no bonus" apart from zero. Adding null leaves the total unchanged, and a null
        /// total is treated as 0 once a real bonus arrives, so null plus 0.2 gives 0.2.
        /// GetBonusByTroopsId relies on this to leave out troop types that have no such bonus.
        /// </summary>
        private static double? AddBonus(double? total, double? bonus)
        {
            return bonus.HasValue ? (total ?? 0) + bonus.Value : total;
        }

        public static Dictionary<int, double> GetAttackBonuses(Dictionary<int, ArtifactTypeInfo> bonusesByType)
        {
            var result = GetBonusByTroopsId(bonusesByType, info => info.AttackBonus);

            return result;
        }

        public static Dictionary<int, double> GetDefenseBonuses(Dictionary<int, ArtifactTypeInfo> bonusesByType)
        {
            var result = GetBonusByTroopsId(bonusesByType, info => info.DefenseBonus);

            return result;
        }

        public static Dictionary<int, double> GetIntelligenceBonuses(Dictionary<int, ArtifactTypeInfo> bonusesByType)
        {
            var result = GetBonusByTroopsId(bonusesByType, info => info.IntelligenceBonus);

            return result;
        }

        public static Dictionary<int, double> GetMovementSpeedBonuses(Dictionary<int, ArtifactTypeInfo> bonusesByType)
        {
            var result = GetBonusByTroopsId(bonusesByType, info => info.MovementSpeedBonus);

            return result;
        }

        public static Dictionary<int, double> GetCarryingCapacityBonuses(Dictionary<int, ArtifactTypeInfo> bonusesByType)
        {
            var result = GetBonusByTroopsId(bonusesByType, info => info.CarryingCapacityBonus);

            return result;
        }

        /// <summary>
        /// Copies one selected bonus per troop type and drops types whose value is null.
        /// </summary>
        private static Dictionary<int, double> GetBonusByTroopsId(Dictionary<int, ArtifactTypeInfo> bonusesByType, Func<ArtifactTypeInfo, double?> selector)
        {
            var returnResults = new Dictionary<int, double>();

            foreach (var keyValue in bonusesByType)
            {
                var bonus = selector(keyValue.Value);

                if (bonus.HasValue)
                {
                    returnResults.Add(keyValue.Key, bonus.Value);
                }
            }

            // Returns null when no troop type has the bonus, not an empty dictionary, so callers
            // of the Get*Bonuses wrappers must check for null.
            return returnResults.Count > 0 ? returnResults : null;
        }

        /// <summary>
        /// Adds the getter's value from bonusValues into totalBonus through the setter. Nothing is
        /// written when the added value is null, and a null total simply takes the added value.
        /// </summary>
        private static void AddBonus(ArtifactTypeInfo bonusValues, ArtifactTypeInfo totalBonus,
            Func<ArtifactTypeInfo, double?> getter, Action<ArtifactTypeInfo, double?> setter)
        {
            var bonusAmount = getter(bonusValues);

            if (bonusAmount.HasValue)
            {
                var currentTotal = getter(totalBonus);
                setter(totalBonus, currentTotal.HasValue ? currentTotal + bonusAmount : bonusAmount);
            }
        }

        public Resources GetActiveSlotPrice()
        {
            // The active slot price is one flat gold money amount from static data and does not
            // depend on how many slots were bought.
            return Resources.FromGoldMoney(StaticData.Current.ArtifactData.ActiveSlotGoldMoneyPrice);
        }

        /// <summary>
        /// The price table is keyed by the number of the slot about to be bought (bought + 1). If
        /// that number has no entry, the base gold price rises by 100 for each full five slots
        /// bought. For example, with 12 bought and no entry for 13, the price is base + 100 * (12 /
        /// 5) = base + 200, because of integer division.
        /// </summary>
        public Resources GetStorageSlotPrice()
        {
            var dict = StaticData.Current.ArtifactData.StorageSlotPrice;
            var slotsBought = StorageSlotsBought;
            if (dict.ContainsKey(slotsBought + 1))
            {
                return dict[slotsBought + 1];
            }

            return Resources.FromGoldMoney(StaticData.Current.ArtifactData.StorageSlotGoldMoneyPrice + (100 * (slotsBought / 5)));
        }

        /// <summary>
        /// Scans positions 6–15 and returns false at the first entry of 0. The layout is indexed
        /// directly, so it must be at least 16 long.
        /// </summary>
        public bool IsTemporaryStorageFull()
        {
            List<long> layout = ArtifactData.ArtifactsLayout;
            for (int i = TempLowerBound; i <= TempUpperBound; i++)
            {
                if (layout[i] == OpenArtifactSlot) // Empty slot found
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Only upper bounds are compared, so any index up to 5, negatives included, maps to
        /// Active. Index 10 maps to TemporaryStorage, 40 to Storage, and anything above 65 to None.
        /// </summary>
        public static ArtifactStorageId GetStorageByIdx(int globalIdx)
        {
            ArtifactStorageId storage = ArtifactStorageId.None;
            if (globalIdx <= ActiveUpperBound)
            {
                storage = ArtifactStorageId.Active;
            }
            else if (globalIdx <= TempUpperBound)
            {
                storage = ArtifactStorageId.TemporaryStorage;
            }
            else if (globalIdx <= StorageUpperBound)
            {
                storage = ArtifactStorageId.Storage;
            }

            return storage;
        }

        /// <summary>
        /// Returns the first empty temporary slot. When none is empty, it returns the slot whose
        /// artifact has the oldest Issued date, so that slot can be overwritten. Because the
        /// comparison is strict, ties keep the lower index. Every non-zero id in 6–15 must exist in
        /// data.Artifacts, because the dictionary indexer throws otherwise.
        /// </summary>
        protected static int GetTemporaryStorageInsertIndex(UserArtifactData data)
        {
            List<long> layout = data.ArtifactsLayout;
            if (layout[TempLowerBound] == OpenArtifactSlot)
            {
                return TempLowerBound;
            }

            DateTime oldestObtainedDate = data.Artifacts[layout[TempLowerBound]].ArtifactInfo.Issued; // Only for items in temporary storage
            var indexToOverride = TempLowerBound;

            for (int i = TempLowerBound + 1; i <= TempUpperBound; i++)
            {
                if (layout[i] == OpenArtifactSlot) // Empty slot found, return it
                {
                    return i;
                }
                DateTime obtainedDate = data.Artifacts[layout[i]].ArtifactInfo.Issued;

                if (obtainedDate < oldestObtainedDate)
                {
                    oldestObtainedDate = obtainedDate;
                    indexToOverride = i;
                }
            }

            return indexToOverride;
        }

        /// <summary>
        /// Throws KeyNotFoundException if the id is not in Artifacts.
        /// </summary>
        public bool CanBeSold(long id)
        {
            return CanBeSold(Artifacts[id]);
        }

        /// <summary>
        /// A null artifact and anything in temporary storage cannot be sold.
        /// </summary>
        public static bool CanBeSold(SceneObject artifact)
        {
            if (artifact == null || artifact.ArtifactInfo.StorageId == ArtifactStorageId.TemporaryStorage)
            {
                return false;
            }

            // An active artifact whose type has ActiveDays set cannot be sold. All other active or
            // storage artifacts can be sold.
            return !artifact.Type.ArtifactInfo.ActiveDays.HasValue || artifact.ArtifactInfo.StorageId != ArtifactStorageId.Active;
        }

        /// <param name="currentLayout"></param>
        /// <param name="outputLayout"></param>
        public static int BuildLayoutMoveUpdate(List<long> currentLayout, ref List<long> outputLayout, long artId, ArtifactKindId artKindId, ArtifactStorageId newStorage)
        {
            // The target slot is found before the layout is touched. TemporaryStorage and None
            // have no case in GetEmptySlot, so moving into them always throws here.
            int newGlobalIndex = GetEmptySlot(currentLayout, newStorage, artKindId);
            if (newGlobalIndex == LockedArtifactSlot)
            {
                throw new ClientLogicException(ErrorCode.Artifact_CouldNotFindFreeStorageSlot, "No free slot in " + newStorage);
            }

            // FindIndex returns -1 when artId is not in the layout, and the list indexer on the
            // copy then throws ArgumentOutOfRangeException.
            int oldGlobalIndex = currentLayout.FindIndex(id => id == artId);
            // Works on a copy, so currentLayout is left unchanged and the caller receives the new
            // list through outputLayout.
            List<long> newLayout = new List<long>(currentLayout);
            newLayout[oldGlobalIndex] = OpenArtifactSlot;
            newLayout[newGlobalIndex] = artId;

            outputLayout = newLayout;

            return newGlobalIndex;
        }

        public static List<long> BuildLayoutRemove(List<long> currentLayout, long artId)
        {
            // As in the move, an id missing from the layout gives index -1, and the indexer
            // throws.
            int globalIndex = currentLayout.FindIndex(id => id == artId);
            List<long> newLayout = new List<long>(currentLayout);
            newLayout[globalIndex] = OpenArtifactSlot;

            return newLayout;
        }

        /// <summary>
        /// Returns the lowest open index within the storage's range, or -1 if none is free or the
        /// storage has no range.
        /// </summary>
        public static int GetEmptySlot(List<long> layout, ArtifactStorageId storage, ArtifactKindId artKindId)
        {
            int from, to;

            switch (storage)
            {
                case ArtifactStorageId.Active:
                    // Each kind owns two consecutive active slots. For example, kind 2 gives from
                    // = 4 and to = 5.
                    from = (int)artKindId * ActiveSlotsPerKindId;
                    to = ((int)artKindId * ActiveSlotsPerKindId) + ActiveSlotsPerKindId - 1;
                    break;

                case ArtifactStorageId.Storage:
                    from = StorageLowerBound;
                    to = StorageUpperBound;
                    break;

                default:
                    return LockedArtifactSlot;
            }

            // The loop also stops at layout.Count, so a layout shorter than the range yields -1
            // instead of throwing.
            for (int i = from; i < layout.Count && i <= to; i++)
            {
                if (layout[i] == OpenArtifactSlot)
                {
                    return i;
                }
            }

            return LockedArtifactSlot;
        }

        /// <summary>
        /// Falls back to level 0 when the static type or its artifact info is missing.
        /// </summary>
        public static int GetArtifactLevel(SceneObject artifact)
        {
            int artLevel = 0;
            SceneObjectType type = StaticData.GetObjectType(artifact.TypeId);
            if (type != null)
            {
                ArtifactTypeInfo artifactTypeInfo = type.ArtifactInfo;
                if (artifactTypeInfo != null)
                {
                    artLevel = (int)artifactTypeInfo.Level;
                }
            }
            return artLevel;
        }
        #region EntityStat Effect Producer

        /// <summary>
        /// Maps a troop stat to the matching artifact bonus field. All five defense stats read
        /// DefenseBonus, and training time reads ConstructionSpeedBonus. Any other stat returns
        /// null, not an empty sequence.
        /// </summary>
        public IEnumerable<EntityStatEffect> ProduceTroopEffects(EntityStatKindId stat, SceneObjectType sot)
        {
            switch (stat)
            {
                case EntityStatKindId.TroopsAttack:
                    return ProduceTroopStatEffects(sot, ati => ati.AttackBonus);
                case EntityStatKindId.TroopsIntelligence:
                    return ProduceTroopStatEffects(sot, ati => ati.IntelligenceBonus);
                case EntityStatKindId.TroopsDefenseInfantry:
                case EntityStatKindId.TroopsDefenseArmoured:
                case EntityStatKindId.TroopsDefenseArtillery:
                case EntityStatKindId.TroopsDefenseAerospace:
                case EntityStatKindId.TroopsDefenseAvg:
                    return ProduceTroopStatEffects(sot, ati => ati.DefenseBonus);
                case EntityStatKindId.TroopsSpeed:
                    return ProduceTroopStatEffects(sot, ati => ati.MovementSpeedBonus);
                case EntityStatKindId.TroopsResourcesCapacity:
                    return ProduceTroopStatEffects(sot, ati => ati.CarryingCapacityBonus);
                case EntityStatKindId.TroopsConsumption:
                    return ProduceTroopStatEffects(sot, ati => ati.ResourcesConsumptionBonus);
                case EntityStatKindId.TroopsTrainingTime:
                    return ProduceTroopStatEffects(sot, ati => ati.ConstructionSpeedBonus);
                case EntityStatKindId.TroopsShopCost:
                    return ProduceTroopStatEffects(sot, ati => ati.PriceBonus);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Sector stats pass a null type, so only artifacts without AffectedTypes count. Each
        /// mining stat reads one resource of ResourcesMiningBonus and only when it is positive, so
        /// an artifact that gives no money, for example, adds no money effect.
        /// </summary>
        public IEnumerable<EntityStatEffect> ProduceSectorEffects(EntityStatKindId stat)
        {
            switch (stat)
            {
                case EntityStatKindId.SectorDefense:
                    return ProduceTroopStatEffects(null, ati => ati.SectorDefenseBonus);
                case EntityStatKindId.SectorIntelligenceDefense:
                    return ProduceTroopStatEffects(null, ati => ati.SectorIntelligenceDefenseBonus);
                case EntityStatKindId.SectorMiningMoney:
                    return ProduceTroopStatEffects(null, ati => ati.ResourcesMiningBonus != null && ati.ResourcesMiningBonus.Money > 0 ? ati.ResourcesMiningBonus.Money : (double?)null);
                case EntityStatKindId.SectorMiningTitanite:
                    return ProduceTroopStatEffects(null, ati => ati.ResourcesMiningBonus != null && ati.ResourcesMiningBonus.Titanite > 0 ? ati.ResourcesMiningBonus.Titanite : (double?)null);
                case EntityStatKindId.SectorMiningUranium:
                    return ProduceTroopStatEffects(null, ati => ati.ResourcesMiningBonus != null && ati.ResourcesMiningBonus.Uranium > 0 ? ati.ResourcesMiningBonus.Uranium : (double?)null);
                case EntityStatKindId.SectorConsumption:
                    return ProduceTroopStatEffects(null, ati => ati.ResourcesConsumptionBonus);
                case EntityStatKindId.SectorResearchSpeed:
                    return ProduceTroopStatEffects(null, ati => ati.TechResearchSpeedBonus);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Bonuses to Troops Stats
        /// Calculated for specific types if sot is provided, picking by AffectedTypes
        /// Calculated for Sectors if sot is null, picking only artifacts without AffectedTypes
        /// </summary>
        private List<EntityStatEffect> ProduceTroopStatEffects(SceneObjectType sot, Func<ArtifactTypeInfo, double?> selector)
        {
            // The list is rebuilt on each call from the current active artifacts.
            var returnResults = new List<EntityStatEffect>();
            var activeArtifacts = GetActiveArtifacts();

            foreach (var artifact in activeArtifacts)
            {
                var ati = artifact.Type.ArtifactInfo;

                if (sot == null && ati.AffectedTypes != null)
                {
                    continue;
                }

                if (ati.AffectedTypes != null && sot != null && !ati.AffectedTypes.Contains(sot.Id))
                {
                    continue;
                }

                var effectiveValue = selector(artifact.Type.ArtifactInfo);

                // Null and zero values make no effect, but negative values pass because the check
                // uses the absolute value.
                if (effectiveValue.HasValue && Math.Abs(effectiveValue.Value) > 0)
                {
                    // ExpiresOn is taken from the artifact's ConstructionFinishTime, and
                    // SourceTypeId lets consumers trace the effect back to the artifact type.
                    returnResults.Add(new EntityStatEffect()
                    {
                        Source = EffectSourceKindId.Artifact,
                        SourceTypeId = artifact.TypeId,
                        Value = effectiveValue.Value,
                        ExpiresOn = artifact.ConstructionInfo.ConstructionFinishTime
                    });
                }
            }

            return returnResults;
        }
        #endregion

        #region Event Producer methods

        public void GetProducerUpdatedEvents(out List<UserEvent> events, out List<UserEvent<SceneObject>> eventsSo)
        {
            // Only the layout event is reported, and there are no per-SceneObject events, so
            // eventsSo is set to null instead of an empty list.
            events = new List<UserEvent>() { LayoutChanged };
            eventsSo = null;
        }

        #endregion
    }
}
