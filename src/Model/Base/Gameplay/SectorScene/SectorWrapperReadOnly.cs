/*
 * Answers read-only questions about one user's sector: which buildings exist, at what level and
 * where, and what they add to defence, mining, troop stats and quest progress. The constructor
 * takes the scene, sector and game data from the user and keeps the user wrapper, and every query
 * reads the scene's building list when it is called. Building and skin bonuses go through private
 * producers that scan buildings above level 0 that are not broken and turn level data into
 * EntityStatEffect entries. ProduceSectorEffects and ProduceTroopEffects merge those entries for
 * callers, and GetProducerUpdatedEvents names the two events after which the effects should be
 * recomputed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Assets.Model.Base.Common.Events;
using Assets.Model.Base.Common.Logging;
using Assets.Model.Base.Common.Misc;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Common.SceneObjects;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;
using Assets.Model.Base.Gameplay.EntityEffects;
using Assets.Model.Base.Gameplay.EntityEffects.Data;
using Assets.Model.Base.Gameplay.Normalization;
using Assets.Model.Base.Gameplay.Quests.Completions;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Users;
using Assets.Model.Base.Gameplay.Users.Data;
using UnityEngine;

using Math = System.Math;

namespace Assets.Model.Base.Gameplay.SectorScene
{
    /// <summary>
    /// Base class for sector access; as an IEntityEffectsProducer it supplies sector and troop stat
    /// effects built from the current buildings and city skin.
    /// </summary>
    public abstract class SectorWrapperReadOnly : IEntityEffectsProducer
    {
        /// <summary>
        /// Public events raised elsewhere; this class only declares them, and OnSkinChanged and
        /// OnBuildingFinished are the ones reported by GetProducerUpdatedEvents.
        /// </summary>
        public UserEvent OnUserInfoChanged = new UserEvent("Sector.OnUserInfoChanged");
        public UserEvent OnSkinChanged = new UserEvent("Sector.SkinChanged");
        public UserEvent<SceneObject> OnBuildingsAdded = new UserEvent<SceneObject>("Sector.OnBuildingsAdded");
        public UserEvent<SceneObject> OnBuildingsRemoved = new UserEvent<SceneObject>("Sector.OnBuildingsRemoved");
        public UserEvent<SceneObject> OnBuildingFinished = new UserEvent<SceneObject>("Sector.OnBuildingFinished");
        public UserEvent<SceneObject> OnBuildingStarted = new UserEvent<SceneObject>("Sector.OnBuildingStarted");
        public UserEvent OnSectorVisit = new UserEvent("Sector.OnSectorVisit");
        protected static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Keyed by building id. This class only reads it through IsClickedBuildingInQueue, and
        /// being protected it can be filled by derived classes.
        /// </summary>
        protected Dictionary<long, ClickedBuildingInfo> ClickedBuildings = new Dictionary<long, ClickedBuildingInfo>();

        protected readonly Scene Scene;
        protected readonly Sector Sector;
        protected readonly UserGameData GameData;
        protected readonly UserWrapper User;
        /// <summary>
        /// Returns the scene's own list rather than a snapshot, so every query below sees additions
        /// and removals made to it.
        /// </summary>
        public List<SceneObject> Buildings { get { return Scene.SceneObjects; } }

        /// <summary>
        /// All state is taken from the user's game data once here; later calls read these stored
        /// references and never go back to the user object.
        /// </summary>
        protected SectorWrapperReadOnly(User user,UserWrapper wrapper)
        {
            Scene = user.GameData.Sector.SectorScene.MustBeUpdatable();
            Sector = user.GameData.Sector.MustBeUpdatable();
            GameData = user.GameData.MustBeUpdatable();
            User = wrapper;
        }

        public bool IsClickedBuildingInQueue(long buildingId)
        {
            return ClickedBuildings.ContainsKey(buildingId);
        }


        public string Name
        {
            get { return Sector.Name; }
        }

        public string Avatar
        {
            get { return Sector.Avatar; }
        }
        public IEnumerable<long> BuildingsDeletedByUserTypeIds
        {
            get { return Sector.BuildingsDeletedByUserTypeIds; }
        }

        public List<TroopsKindId> TroopsKindIdsNotAutoHide
        {
            get { return Sector.TroopsKindIdsNotAutoHide; }
        }



        /// <summary>
        /// List.Find returns the first match or null, so a missing id yields null instead of
        /// throwing.
        /// </summary>
        public SceneObject GetBuilding(long id)
        {
            return Scene.SceneObjects.Find(o => o.Id == id);
        }

        /// <summary>
        /// Matches on SceneObject.Level; with the default minLevel of 0 any building of the type
        /// matches, including one not yet built. Returns null when none matches.
        /// </summary>
        public SceneObject GetBuildingByType(int typeId,int minLevel=0)
        {
            return Scene.SceneObjects.Find(o => o.TypeId == typeId && o.Level >= minLevel);
        }


        public SceneObject GetBuildingByTypeAndLevel(int typeId,int level)
        {
            return Scene.SceneObjects.Find(o => o.TypeId == typeId && o.Level == level);
        }

        /// <summary>
        /// Lazy query: it runs against the scene list each time it is enumerated, so changing the
        /// list while enumerating it throws.
        /// </summary>
        public IEnumerable<SceneObject> GetBuildings(int typeId, int minLevel = 0)
        {
            return Scene.SceneObjects.Where(o => o.Type.Id == typeId && o.ConstructionInfo.Level >= minLevel);
        }

        /// <summary>
        /// Level above 0 counts as active, so buildings placed but still at level 0 are left out.
        /// </summary>
        public IEnumerable<SceneObject> GetActiveBuildings()
        {
            return Scene.SceneObjects.Where(o => o.ConstructionInfo.Level > 0);
        }
        
        public IEnumerable<SceneObject> GetBuildingsByType(int sotId)
        {
            return Scene.SceneObjects.Where(so => so.TypeId == sotId);
        }

        public IEnumerable<SceneObject> GetBuildingsByType(int sotId, int level)
        {
            return Scene.SceneObjects.Where(so => so.TypeId == sotId && so.ConstructionInfo.Level == level);
        }

        public int GetActiveBuildingsCountByType(int typeId)
        {
            return Scene.SceneObjects.Count(o => o.ConstructionInfo.Level > 0 && o.TypeId == typeId);
        }

        /// <summary>
        /// With no type ids passed the array is empty and the result is false.
        /// </summary>
        public bool HasAnyBuilding(params int [] typeIds)
        {
            return Scene.SceneObjects.Any(so => typeIds.Contains(so.TypeId));
        }


        /// <summary>
        /// Stops at the first match. Unlike GetActiveBuildingsCountByType there is no separate
        /// level-above-0 test, so a level of 0 accepts any building of the type.
        /// </summary>
        public bool HasActiveBuilding(int typeId, int level)
        {
            for (int i = 0; i < Scene.SceneObjects.Count; i++)
            {
                var so = Scene.SceneObjects[i];
                if (so.TypeId == typeId && so.ConstructionInfo.Level >= level)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Reads Type.BuildingInfo of every scene object until a match, so each object needs
        /// non-null building info for this to succeed.
        /// </summary>
        public bool HasDefensiveBuilding(DefensiveKind kind)
        {
            return Scene.SceneObjects.Any(b => b.Type.BuildingInfo.GroupId == BuildingGroupId.Defensive
                && b.Type.BuildingInfo.DefensiveKind == kind);
        }


        /// <summary>
        /// Returns false when the candidate lacks position or size data, and scene objects without
        /// a size are skipped instead of blocking placement.
        /// </summary>
        public bool CanBePlaced(SceneObject building)
        {
            if (building == null
                || building.GraphicsInfo == null
                || building.Type == null
                || building.Type.GraphicsInfo == null
                || building.Type.GraphicsInfo.SizeX == null
                || building.Type.GraphicsInfo.SizeY == null)
            {
                return false;
            }

            foreach (var so in Scene.SceneObjects)
            {
                if (so.Type.GraphicsInfo.SizeX == null || so.Type.GraphicsInfo.SizeY == null)
                {
                    continue;
                }

                var gi1 = building.GraphicsInfo;
                var gi2 = so.GraphicsInfo;

                int so1sizeY = building.Type.GraphicsInfo.SizeY.Value;
                int so1sizeX = building.Type.GraphicsInfo.SizeX.Value;
                int so2sizeY = so.Type.GraphicsInfo.SizeY.Value;
                int so2sizeX = so.Type.GraphicsInfo.SizeX.Value;

                // Mirroring swaps width and height: a type of SizeX 2 and SizeY 3 placed mirrored
                // at (4,4) covers a rectangle 3 wide and 2 high.
                Rect a = gi1.IsMirrored
                    ? new Rect(gi1.X, gi1.Y, so1sizeY, so1sizeX)
                    : new Rect(gi1.X, gi1.Y, so1sizeX, so1sizeY);

                Rect b = gi2.IsMirrored
                    ? new Rect(gi2.X, gi2.Y, so2sizeY, so2sizeX)
                    : new Rect(gi2.X, gi2.Y, so2sizeX, so2sizeY);

                // Rect.Overlaps uses strict comparisons, so shared edges are allowed: a rectangle
                // at x 0 with width 2 and one at x 2 do not overlap.
                if (a.Overlaps(b))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// With exceptReparing true, broken buildings whose repair is in progress are excluded,
        /// leaving only real construction and upgrades.
        /// </summary>
        public SceneObject[] GetBuildingInConstructionProgress(bool exceptReparing = true, bool sortedByConstructionFinishTime = false)
        {
            // Выбираем здания в постройке или ремонте
            var constructionInProgress = Scene.SceneObjects
                .Where(so => so.ConstructionInfo.IsInProgress && (!exceptReparing || !so.BuildingInfo.Broken));

            // Если нет требования упорядочить по оставшемуся времени завершения, возвращаем массив как есть
            if (!sortedByConstructionFinishTime)
            {
                return constructionInProgress.ToArray();
            }

            List<SceneObject> buildings = new List<SceneObject>(); // Здания
            List<SceneObject> tail = new List<SceneObject>(); // Хвост зданий, не имеющих точного времени старта постройки

            // Splits buildings by whether a start time is known; those without one are appended
            // after the sorted group in their scene order.
            foreach (var building in constructionInProgress)
            {
                if (building.ConstructionInfo != null && building.ConstructionInfo.ConstructionStartTime != null)
                {
                    buildings.Add(building);
                }
                else
                {
                    tail.Add(building);
                }
            }

            // Orders by finish time, earliest first, so the building that completes soonest comes
            // first in the returned array.
            buildings.Sort((so1, so2) => so1.ConstructionInfo.ConstructionFinishTime == null || so2.ConstructionInfo.ConstructionFinishTime == null
                ? -1
                : so1.ConstructionInfo.ConstructionFinishTime.Value.CompareTo(so2.ConstructionInfo.ConstructionFinishTime.Value));

            buildings.AddRange(tail);

            return buildings.ToArray();
        }


        public int GetRadarLevel()
        {
            // Only the first radar in scene order is read; with no radar the level is 0.
            var radar = GetBuildingsByType(BuildingTypeId.BuildingIdIndustrialRadar).FirstOrDefault();
            return (radar != null ? radar.Level : 0);
        }

        public SceneObject GetBuildingWithMaxLevel(int typeId,int minLevel = 0,int? maxLevel = null)
        {
            // Filters both bounds up front: with minLevel 2 and maxLevel 6, buildings at levels 1
            // and 6 are dropped and levels 2 to 5 remain.
            var buildings = GetBuildings(typeId,minLevel).Where(b => !maxLevel.HasValue || b.Level < maxLevel.Value).ToList();
            // No candidate after filtering gives null.
            if (!buildings.AotAny())
                return null;

            SceneObject[] result= {buildings.First()};

            // This picks the highest level strictly below maxLevel. Buildings at or above
            // maxLevel are dropped before the first element is taken. With no maxLevel the
            // highest level wins, and ties keep the earliest building.
            foreach (var b in buildings.Where(b => b.Level> result[0].Level && ((maxLevel.HasValue && b.Level<maxLevel.Value)||!maxLevel.HasValue)))
            {
                result[0] = b;
            }
            return result[0];
        }

        /// <summary>
        /// The given type only decides whether to search at all: non-buildings, non-functional
        /// buildings and the extractor rig return null. The search itself takes any functional
        /// in-progress building other than the rig, with the least time left.
        /// </summary>
        public SceneObject GetBuildingOfSameGroupInProgress(SceneObjectType sot)
        {
            if (!sot.IsBuilding || (sot.BuildingInfo != null && !sot.BuildingInfo.IsFunctional) ||
                sot.Id == BuildingTypeId.BuildingIdExtractorRig)
                return null;

            return Scene.SceneObjects
                .Where(so => so.ConstructionInfo.IsInProgress &&
                             so.ConstructionInfo.LeftTime != null &&
                             so.Type.BuildingInfo.IsFunctional &&
                             so.Type.Id != BuildingTypeId.BuildingIdExtractorRig)
                .OrderBy(so => so.ConstructionInfo.LeftTime)
                .FirstOrDefault();
            
        }

        /// <summary>
        /// Sums DefenceBonusPoints from the level data of every building above level 0; broken
        /// buildings are still counted here. The skin bonus is added only when no slot kind is
        /// given: buildings worth 10 and 15 with a skin worth 5 give 30 unfiltered, and a slot
        /// filter gives only the matching buildings.
        /// </summary>
        public int GetSectorDefence(SlotKindId? slotKind = null)
        {
            var result = 0;
            foreach (var building in Buildings)
            {
                if (building.Level==0 || (slotKind != null && slotKind != building.Type.BuildingInfo.SlotKind))
                {
                    continue;
                }

                var defenceBonusPoints = building.Type.BuildingInfo.GetLevelInfo(building.Level).DefenceBonusPoints;
                if (defenceBonusPoints != null)
                {
                    result += defenceBonusPoints.Value;
                }
            }

            result += slotKind == null ? GetCitySkinDefencePower() : 0;
            return result;
        }

        /// <summary>
        /// Same sum as GetSectorDefence for intelligence points, with no slot filter, so the skin
        /// bonus is always included.
        /// </summary>
        public int GetSectorIntelligenceDefence()
        {
            var result = 0;

            foreach (var building in Buildings)
            {
                if (building.Level == 0)
                {
                    continue;
                }

                var defenceIntelligencePoints = building.Type.BuildingInfo.GetLevelInfo(building.Level).DefenceIntelligencePoints;
                if (defenceIntelligencePoints != null)
                {
                    result += defenceIntelligencePoints.Value;
                }
            }
         
            result += GetCitySkinIntelligenceDefencePower();
            return result;
        }

        public UserCitySkinData SkinData
        {
            get { return GameData.CitySkinsData; }
        }

        /// <summary>
        /// A skin type id of -1 means no skin is applied, giving 0; a skin type without defence
        /// points also gives 0.
        /// </summary>
        public int GetCitySkinDefencePower()
        {
            if (GameData.CitySkinsData == null || GameData.CitySkinsData.CurrentSkinTypeId == -1)
            {
                return 0;
            }

            return StaticData.GetSectorSkinType(GameData.CitySkinsData.CurrentSkinTypeId).DefenceBonusPoints ?? 0;
        }

        public int GetCitySkinIntelligenceDefencePower()
        {
            if (GameData.CitySkinsData == null || GameData.CitySkinsData.CurrentSkinTypeId == -1)
            {
                return 0;
            }

            return StaticData.GetSectorSkinType(GameData.CitySkinsData.CurrentSkinTypeId).DefenceIntelligencePoints ?? 0;
        }

        /// <summary>
        /// The operations here are called for their effect on the receiver, so both values are
        /// cloned first and the user's limit and the building's storage are left unchanged. Free
        /// space is the limit minus raw resources.
        /// </summary>
        public bool CheckStorageResourceCapacity(SceneObject so)
        {

            // Проверяем, есть ли место для загрузки ресурсов из локального склада
            var freeSpace = User.Resources.ResourcesLimit.Clone();
            freeSpace.Substract(User.Resources.Raw);

            var resIn = so.BuildingInfo.LocalStorage.Clone();
            resIn.ThresholdMax(freeSpace);
            // True when any of the building's stored resources still fit into the free space.
            return (resIn.Capacity() > 0);
        }

        /// <summary>
        /// Время до полного наполнения инвентаря зданий
        /// </summary>
        /// <param name="soId">ID добывающего здания</param>
        public TimeSpan GetLocalStorageFullTime(long soId)
        {
            // Reads the first stored value of each resource set: limit 1000, stored 400 and 150
            // per hour give 600 / 150 = 4 hours. A building not found gives a zero span.
            LocalStorageBuilding building = User.Resources.LocalStorageBuildings.FirstOrDefault(b => b.Building.Id == soId);
            if (building == null)
            {
                return default(TimeSpan);
            }
            double capacity = building.Limit.GetAny();
            double freeSpace = capacity - building.Building.BuildingInfo.LocalStorage.GetAny();
            double miningRate = building.MiningPerHour.GetAny();
            // Zero mining would divide by zero, so the result is TimeSpan.MaxValue while room
            // remains (never full) and zero when already full.
            if (miningRate == 0)
            {
                return freeSpace > 0 ? TimeSpan.MaxValue : default(TimeSpan);
            }
            return TimeSpan.FromHours(freeSpace / miningRate);
        }

        /// <summary>
        /// Finds the building being upgraded towards a single-building quest target: a required
        /// level of 3 looks for a building now at level 2 with construction in progress. A required
        /// level of 0 stays 0.
        /// </summary>
        public SceneObject GetQuestRequiredBuildingInProgress(QuestCompletion completion)
        {
            if (completion.ByBuilding == null)
            {
                return null;
            }

            var byBuilding = completion.ByBuilding;
            int level = byBuilding.Level == 0 ? 0 : byBuilding.Level - 1;

            var buildings = GetBuildings(byBuilding.SotId, level).ToList();
            if (buildings.Count == 0)
            {
                return null;
            }

            var building = buildings.First();
            // Only the first building with at least that level is checked; quests needing more
            // than one building, a first building at another level, or one not in progress all
            // give null.
            if (building == null || byBuilding.CountRequired > 1 || building.Level != level|| !building.ConstructionInfo.IsInProgress)
            {
                return null;
            }

            return building;
        }

        /// <summary>
        /// Outputs start as zero progress, empty text and no time, and stay that way when the
        /// completion has no building condition or no usable in-progress data.
        /// </summary>
        public void GetBuildingQuestImplProgress(QuestCompletion completion, SceneObject buildingInProgress, out float progress, out string description, out double? totalLeftSeconds)
        {
            progress = 0f;
            description = string.Empty;
            totalLeftSeconds = null;

            if (completion.ByBuilding == null)
            {
                return;
            }

            var byBuilding = completion.ByBuilding;

            if (byBuilding.CountRequired > 1)
            {
                // A negative built count marks it as unknown, so it is counted from the scene and
                // written back into the completion, changing it for later calls.
                if (byBuilding.CountBuilt < 0)
                {
                    byBuilding.CountBuilt = GetBuildings(byBuilding.SotId, byBuilding.Level).Count();
                }

                // Progress is not clamped: 5 built of 3 required gives about 1.67, while the text
                // shows the clamped count "3/3" and a negative count shows 0.
                progress = (float)byBuilding.CountBuilt/ byBuilding.CountRequired;

                int count = byBuilding.CountBuilt > byBuilding.CountRequired
                    ? byBuilding.CountRequired
                    : byBuilding.CountBuilt < 0 ? 0 : byBuilding.CountBuilt;

                description = string.Format("{0}/{1}", count, byBuilding.CountRequired);
            }
            else
            {
                if (buildingInProgress == null
                    || buildingInProgress.ConstructionInfo.Progress == null
                    || buildingInProgress.ConstructionInfo.LeftTime == null)
                {
                    return;
                }

                TimeSpan leftTime = (TimeSpan)buildingInProgress.ConstructionInfo.LeftTime;
                // Construction progress is held in percent, so 40 becomes 0.4. Text is left empty
                // once one second or less remains.
                progress = buildingInProgress.ConstructionInfo.Progress.Value / 100f;
                description = leftTime.TotalSeconds > 1 ? DateFormatHelper.GetDateTimeString(leftTime, DateFormatModes.Full, true, false, false) : string.Empty;
                totalLeftSeconds = buildingInProgress.ConstructionInfo.LeftTime.Value.TotalSeconds;
            }
        }

        public List<long> BuildingRepairedForUserIds
        {
            get { return Sector.BuildingRepairedForUserIds; }
        }

        /// <summary>
        /// Only a built bunker counts, read at its current level; the effect applies when that
        /// level's auto-hide groups contain the group.
        /// </summary>
        public bool HasAutoHideEffect(TroopsGroupId groupId)
        {
            var buildingAuto = GetBuildingByType(BuildingTypeId.BuildingIdBunker);
            if (buildingAuto == null || !buildingAuto.IsBuilt)
            {
                // Не построено
                return false;
            }

            // Здание найдено, проверяем задействованность эффекта
            var levelInfo = buildingAuto.Type.BuildingInfo.GetLevelInfo(buildingAuto.Level);
            var effectAutoHideGroups = levelInfo.TroopsAutoHideGroups;
            return effectAutoHideGroups != null && effectAutoHideGroups.Contains(groupId);
        }

        /// <summary>
        /// A consulate not found or not built gives 0, and a level without a cyborg limit also
        /// gives 0 through GetValueOrDefault.
        /// </summary>
        public int GetCyborgsTotalLimitBonus()
        {
            var building = GetBuildingByType(BuildingTypeId.BuildingIdConsulate);
            if (building == null || !building.IsBuilt)
            {
                return 0;
            }

            return building.Type.BuildingInfo.GetLevelInfo(building.Level).CyborgsTotalLimit.GetValueOrDefault();
        }

        /// <summary>
        /// The scene object type is not used. Defence stats pass isDefense so that averaged defence
        /// effects count towards each kind; stats not listed return null instead of an empty
        /// sequence.
        /// </summary>
        public IEnumerable<EntityStatEffect> ProduceTroopEffects(EntityStatKindId stat, SceneObjectType sot)
        {
            switch (stat)
            {
                case EntityStatKindId.TroopsDefenseInfantry:
                case EntityStatKindId.TroopsDefenseArmoured:
                case EntityStatKindId.TroopsDefenseArtillery:
                case EntityStatKindId.TroopsDefenseAerospace:
                case EntityStatKindId.TroopsDefenseAvg:
                    return ProduceTroopStatEffects(stat, true);

                case EntityStatKindId.TroopsAttack:
                case EntityStatKindId.TroopsIntelligence:
                case EntityStatKindId.TroopsConsumption:
                    return ProduceTroopStatEffects(stat);

                default: return null;
            }
        }

        /// <summary>
        /// Skin entries come first, then building entries. Mining stats return straight from their
        /// producer without the generic stat effects, while every other stat, including ones with
        /// no case here, also gets the matching StatEffects from building level data. Returns null
        /// when neither source gives anything.
        /// </summary>
        public IEnumerable<EntityStatEffect> ProduceSectorEffects(EntityStatKindId stat)
        {
            List<EntityStatEffect> skin = null;
            List<EntityStatEffect> buildings = null;

            switch (stat)
            {
                case EntityStatKindId.SectorDefense:
                    skin = ProduceSkinEffects(st => st.DefenceBonusPoints == null ? null : (double?)st.DefenceBonusPoints);
                    buildings = ProduceEffectByBuilding(bl => bl.DefenceBonusPoints == null ? null : (double?)bl.DefenceBonusPoints);
                    break;

                case EntityStatKindId.SectorIntelligenceDefense:
                    // Intelligence defence turns a missing skin into an empty list, so this case
                    // never returns null even with no buildings.
                    skin = ProduceSkinEffects(st => st.DefenceIntelligencePoints == null ? null : (double?)st.DefenceIntelligencePoints) ?? new List<EntityStatEffect>();
                    buildings = ProduceEffectByBuilding(bl => bl.DefenceIntelligencePoints == null ? null : (double?)bl.DefenceIntelligencePoints);
                    break;

                case EntityStatKindId.SectorBuildingsConstructionSpeed:
                    buildings = ProduceEffectByBuilding(bl => bl.BuildingAcceleration == null ? null : (double?)bl.BuildingAcceleration);
                    break;

                case EntityStatKindId.SectorResearchSpeed:
                    buildings = ProduceEffectByBuilding(bl => bl.ResearchAcceleration == null ? null : (double?)bl.ResearchAcceleration);
                    break;

                case EntityStatKindId.SectorMiningMoney:
                    return ProduceBuildingMiningEffects(ResourceTypeId.Money);

                case EntityStatKindId.SectorMiningUranium:
                    return ProduceBuildingMiningEffects(ResourceTypeId.Uranium);

                case EntityStatKindId.SectorMiningTitanite:
                    return ProduceBuildingMiningEffects(ResourceTypeId.Titanite);
            }

            var commonStat = GetStatEffects(stat);
            if (commonStat != null && commonStat.Count > 0)
            {
                if (buildings == null)
                {
                    buildings = commonStat;
                }
                else
                {
                    buildings.AddRange(commonStat);
                }
            }

            // Null, not an empty list, tells callers no source contributes.
            if (skin == null && buildings == null)
            {
                return null;
            }

            var list = skin ?? new List<EntityStatEffect>();
            if (buildings != null)
            {
                list.AddRange(buildings);
            }

            return list;
        }



        /// <summary>
        /// Lists the events after which effects from this producer may change: a skin change and a
        /// finished building.
        /// </summary>
        public void GetProducerUpdatedEvents(out List<UserEvent> events, out List<UserEvent<SceneObject>> eventsSo)
        {
            events = new List<UserEvent> { OnSkinChanged };
            eventsSo = new List<UserEvent<SceneObject>> { OnBuildingFinished };
        }

        /// <summary>
        /// A building without a matching effect yields 0, which ProduceEffectByBuilding drops, so
        /// only real values reach the result.
        /// </summary>
        private List<EntityStatEffect> GetStatEffects(EntityStatKindId stat)
        {
            var result = ProduceEffectByBuilding(p =>
            {
                if (p.StatEffects == null)
                {
                    return 0;
                }

                var effect = p.StatEffects.Find(e => e.Stat == stat);
                return effect == null ? 0 : effect.Value;
            });

            return result;
        }

        /// <summary>
        /// Same no-skin rule as GetCitySkinDefencePower; a value within 0.0001 of zero counts as no
        /// effect and gives null.
        /// </summary>
        private List<EntityStatEffect> ProduceSkinEffects(Func<SectorSkinType, double?> selector)
        {
            if (GameData.CitySkinsData == null || GameData.CitySkinsData.CurrentSkinTypeId == -1)
            {
                return null;
            }

            var skin = StaticData.GetSectorSkinType(GameData.CitySkinsData.CurrentSkinTypeId);
            var defence = selector(skin);
            if (defence == null || Math.Abs(defence.Value) < 0.0001)
            {
                return null;
            }

            return new List<EntityStatEffect>
            {
                new EntityStatEffect
                {
                    Source = EffectSourceKindId.SectorSkin,
                    SourceTypeId = skin.Id,
                    Value = defence.Value
                }
            };
        }

        /// <summary>
        /// Skips buildings at level 0 or broken. Each value is cast to int, so 2.7 becomes 2, and
        /// entries of one building type are summed: two buildings of the same type giving 5 each
        /// become a single entry of 10. Returns null when no building contributes.
        /// </summary>
        private List<EntityStatEffect> ProduceEffectByBuilding(Func<BuildingLevelInfo, double?> selector)
        {
            var result = new List<EntityStatEffect>();

            foreach (var building in Scene.SceneObjects)
            {
                if (building.Level == 0 || building.BuildingInfo.Broken)
                {
                    continue;
                }

                var type = building.Type;
                var levelInfo = type.BuildingInfo.GetLevelInfo(building.Level);
                var effectValue = selector(levelInfo);
                // Both null and exactly zero are left out.
                if(effectValue != null)
                    if(!effectValue.Equals(0.0))
                {
                    result.Add(new EntityStatEffect
                    {
                        Source = EffectSourceKindId.Building,
                        SourceTypeId = type.Id,
                        Value = (int)effectValue
                    });
                }
            }

            if (result.Count == 0)
            {
                return null;
            }

            return result
                .GroupBy(b => b.SourceTypeId)
                .Select(g => new EntityStatEffect
                {
                    Source = EffectSourceKindId.Building,
                    SourceTypeId = g.Key,
                    Value = g.Sum(b => b.Value)
                })
                .ToList();
        }

        /// <summary>
        /// Uses only the requested resource's share of mining acceleration, scaled by 100, so 0.15
        /// becomes 15; levels without a positive value give null and are skipped.
        /// </summary>
        private List<EntityStatEffect> ProduceBuildingMiningEffects(ResourceTypeId resourceType)
        {
            return ProduceBuildingEffects(bl =>
                bl.MiningAcceleration != null && bl.MiningAcceleration.Capacity() > 0 && bl.MiningAcceleration.Get(resourceType) > 0
                    ? (bl.MiningAcceleration.Get(resourceType) * 100)
                    : (double?) null);
        }

        /// <summary>
        /// Same skipping rules as ProduceEffectByBuilding but keeps fractional values, one entry
        /// per building with no grouping, and returns an empty list instead of null.
        /// </summary>
        private List<EntityStatEffect> ProduceBuildingEffects(Func<BuildingLevelInfo, double?> selector)
        {
            var result = new List<EntityStatEffect>();

            foreach (var building in Scene.SceneObjects)
            {
                if (building.Level == 0 || building.BuildingInfo.Broken)
                {
                    continue;
                }

                var type = building.Type;
                var levelInfo = type.BuildingInfo.GetLevelInfo(building.Level);
                var effect = selector(levelInfo);
                if (effect != null && Math.Abs(effect.Value) > 0)
                {
                    result.Add(new EntityStatEffect
                    {
                        Source = EffectSourceKindId.Building,
                        SourceTypeId = building.TypeId,
                        Value = effect.Value
                    });
                }
            }

            return result;
        }

        /// <summary>
        /// Adds one entry per matching effect of each active, unbroken building: asked for
        /// TroopsAttack, a building with TroopsPower 5 and TroopsAttack 3 adds two entries, 5 and
        /// 3.
        /// </summary>
        private List<EntityStatEffect> ProduceTroopStatEffects(EntityStatKindId stat, bool isDefense = false)
        {
            var result = new List<EntityStatEffect>();

            foreach (var building in Scene.SceneObjects)
            {
                if (building.Level == 0 || building.BuildingInfo.Broken)
                {
                    continue;
                }

                var levelInfo = building.Type.BuildingInfo.GetLevelInfo(building.Level);
                if (levelInfo.StatEffects == null || levelInfo.StatEffects.Count < 1)
                {
                    continue;
                }

                for (int i = 0; i < levelInfo.StatEffects.Count; i++)
                {
                    // For defence queries an averaged-defence effect applies to every defence
                    // kind, not only to TroopsDefenseAvg itself.
                    bool allDefenses = isDefense && levelInfo.StatEffects[i].Stat == EntityStatKindId.TroopsDefenseAvg;
                    bool needAll = levelInfo.StatEffects[i].Stat == stat;

                    if (needAll || allDefenses || IsMultiStat(stat, levelInfo.StatEffects[i].Stat))
                    {
                        result.Add(new EntityStatEffect
                        {
                            Source = EffectSourceKindId.Building,
                            SourceTypeId = building.TypeId,
                            Value = levelInfo.StatEffects[i].Value
                        });
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// TroopsPower counts towards attack, intelligence and all defence stats; consumption and
        /// any other stat get no share of it.
        /// </summary>
        private bool IsMultiStat(EntityStatKindId troopStat, EntityStatKindId statEffect)
        {
            switch (troopStat)
            {
                case EntityStatKindId.TroopsAttack:
                case EntityStatKindId.TroopsIntelligence:
                case EntityStatKindId.TroopsDefenseInfantry:
                case EntityStatKindId.TroopsDefenseArmoured:
                case EntityStatKindId.TroopsDefenseArtillery:
                case EntityStatKindId.TroopsDefenseAerospace:
                case EntityStatKindId.TroopsDefenseAvg:
                    return statEffect == EntityStatKindId.TroopsPower;
                default:
                    return false;
            }
        }
    }
}
