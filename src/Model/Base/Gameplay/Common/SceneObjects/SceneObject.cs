/*
 * Models one game entity as a JSON-serialized record whose role is set by which optional info
 * parts are non-null: construction, building, troops, technology, drawing, artifact, gem, hero
 * skill and graphics. Level, maximum level, next level and requirements come from those parts and
 * from a static type that is looked up by TypeId and cached. Purchase data is fetched from the
 * current user's buying module, cached, and refreshed on each later read. Update merges a newer
 * copy into this instance and queues user events. CalcHash folds the same parts into a hash, and
 * SceneObjectFactory builds new objects ready for buying.
 */
using Assets.Model.Base.Common.Events;
using Assets.Model.Base.Gameplay.Common.SceneObjects.Info;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;
using Assets.Model.Base.Gameplay.Normalization;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Users.Data;
using Json;
using System;

namespace Assets.Model.Base.Gameplay.Common.SceneObjects {
    public class SceneObject : INSimpleConstructible, INConstructible, IUpdatable<SceneObject> {
        [JsonAttribute("i")]
        public long Id;
        [JsonAttribute("t")]
        public int TypeId;
        [JsonAttribute("c")]
        public ConstructionObjInfo ConstructionInfo;

        [JsonAttribute("gi")]
        public GraphicsObjInfo GraphicsInfo;

        [JsonAttribute("bi")]
        public BuildingObjInfo BuildingInfo;

        [JsonAttribute("ti")]
        public TroopsObjInfo TroopsInfo;

        [JsonAttribute("tci")]
        public TechnologyObjInfo TechnologyInfo;

        [JsonAttribute("d")]
        public DrawingObjInfo DrawingInfo;

        [JsonAttribute("a")]
        public ArtifactObjInfo ArtifactInfo;

        [JsonAttribute("ge")]
        public GemObjInfo GemInfo;

        [JsonAttribute(".hsi")]
        public HeroSkillObjInfo HeroSkillInfo;

        /// <summary>
        /// Update queues this event only when an object that is a building both before and after
        /// the merge changes its Broken flag.
        /// </summary>
        public UserEvent BuyableOnChanged = new UserEvent("BuyableOnChanged");
        /// <summary>
        /// Null until the Buyable getter first runs; after that the getter refreshes and returns
        /// this same instance.
        /// </summary>
        public Buyable BuyableRaw;
        public Buyable InstantBuyableRaw;

        /// <summary>
        /// Forwards to the public field, so code using INConstructible reads and replaces the same
        /// object.
        /// </summary>
        ConstructionObjInfo INConstructible.ConstructionInfo {
            get { return ConstructionInfo; }
            set { ConstructionInfo = value; }
        }
        SceneObjectTypes.SceneObjectType INConstructible.Type {
            get { return Type; }
        }

        public Buyable Buyable {
            get {
                // The user is taken in a using block so it is disposed after each read. The first
                // read asks GetBuyable with false; later reads update the cached instance in place
                // instead of building a new one.
                using (var user = AppModel.ReadUserOrUseCurrent()) {
                    if (BuyableRaw == null)
                        return BuyableRaw = user.Buying.GetBuyable(this, false);
                    user.Buying.TryUpdateBuyable(this, BuyableRaw);
                    return BuyableRaw;
                }
            }
        }

        /// <summary>
        /// Same pattern as Buyable, but it passes true to GetBuyable and keeps its own cache, so
        /// instant and regular purchase data never share an instance.
        /// </summary>
        public Buyable InstantBuyable {
            get {
                using (var user = AppModel.ReadUserOrUseCurrent()) {
                    if (InstantBuyableRaw == null)
                        return InstantBuyableRaw = user.Buying.GetBuyable(this, true);
                    user.Buying.TryUpdateBuyable(this, InstantBuyableRaw);
                    return InstantBuyableRaw;
                }
            }
        }

        /// <summary>
        /// Resolved type cache; Update clears it when TypeId changes so the getter looks the type
        /// up again.
        /// </summary>
        SceneObjectTypes.SceneObjectType _type;
        public SceneObjectTypes.SceneObjectType Type {
            get { return _type ?? (_type = StaticData.GetObjectType(TypeId)); }
            // Keeps TypeId in step with the cached type. OnTypeChanged is queued only when
            // construction info already exists.
            set {
                TypeId = value.Id;
                _type = value;

                if (ConstructionInfo != null)
                    ConstructionInfo.Constructable.OnTypeChanged.Enqueue();
            }
        }

        /// <summary>
        /// daysToLive is truncated by the int cast, so 2.9 becomes 2. Id is left at 0.
        /// </summary>
        public static SceneObject MakeArtifact(int typeId, DateTime time, double daysToLive) {
            return new SceneObject {
                TypeId = typeId,
                ConstructionInfo = new ConstructionObjInfo(),
                ArtifactInfo = new ArtifactObjInfo { Issued = time, DaysToLive = (int)daysToLive },
            };
        }

        public bool CanBeSold() {
            return Artifacts.ArtifactWrapperReadOnly.CanBeSold(this);
        }

        public int GetArtifactLevel() {
            return Artifacts.ArtifactWrapperReadOnly.GetArtifactLevel(this);
        }

        public static SceneObject MakeHeroSkill(int typeId) {
            return new SceneObject {
                TypeId = typeId,
                ConstructionInfo = new ConstructionObjInfo(),
                HeroSkillInfo = new HeroSkillObjInfo(),
            };
        }

        /// <summary>
        /// Counts one per level from 0 up to Level, so the result equals Level when it is positive:
        /// Level 3 gives 3. Zero or negative gives 0.
        /// </summary>
        public int GetSkillPointsCompensation() {
            var count = 0;
            var currentLevel = Level;
            for (var i = 0; i < currentLevel; ++i)
                ++count;
            return count;
        }

        /// <summary>
        /// Checks run in order: a drawing counts as level 1 only once collected, troops are always
        /// level 0 even when they have construction info, and anything else uses the construction
        /// level or 0.
        /// </summary>
        public int Level {
            get {
                if (DrawingInfo != null)
                    return DrawingInfo.IsCollected ? 1 : 0;

                if (TroopsInfo != null)
                    return 0;

                return ConstructionInfo != null ? ConstructionInfo.Level : 0;
            }
        }

        /// <summary>
        /// Needs ConstructionInfo to be non-null, otherwise this throws NullReferenceException.
        /// </summary>
        public void SetLevel(int level) {
            ConstructionInfo.Level = level;
        }

        public int MaxLevel {
            get {
                if (DrawingInfo != null)
                    return 1;

                // Objects whose type has no saleable info have a maximum of 0.
                var saleableInfo = Type.SaleableInfo;
                return saleableInfo == null ? 0 : saleableInfo.LevelsCount;
            }
        }

        /// <summary>
        /// An object without drawing info or saleable info has Level 0 and MaxLevel 0, so it counts
        /// as max level.
        /// </summary>
        public bool IsMaxLevel {
            get { return MaxLevel == Level; }
        }

        /// <summary>
        /// Reads the construction level directly and skips the drawing and troops rules in Level.
        /// ConstructionInfo must be non-null.
        /// </summary>
        public bool IsBuilt {
            get { return ConstructionInfo.Level > 0; }
        }

        public bool InProgress {
            get { return ConstructionInfo != null && (ConstructionInfo.IsInProgress || ConstructionInfo.IsStartingProgress); }
        }

        public bool IsTechnology {
            get { return TechnologyInfo != null; }
        }

        public bool IsBuilding {
            get { return BuildingInfo != null; }
        }

        public bool IsTroops {
            get { return TroopsInfo != null; }
        }

        /// <summary>
        /// Excludes single-level buildings. With MaxLevel 5, Level 4 is upgradeable and Level 5 is
        /// not.
        /// </summary>
        public bool IsUpgradeable {
            get { return BuildingInfo != null && MaxLevel > 1 && Level < MaxLevel; }
        }

        public bool IsHeroSkill {
            get { return HeroSkillInfo != null; }
        }

        public BuildingLevelInfo GetBuildingLevelInfo() {
            if (IsBuilding)
                return Type.BuildingInfo.GetLevelInfo<BuildingLevelInfo>(ConstructionInfo.Level);
            throw new InvalidOperationException("isn't building");
        }

        /// <summary>
        /// With LevelsCount 3, Level 2 gives 3 and Level 3 gives -1. A type without saleable info
        /// also gives -1.
        /// </summary>
        public int NextLevel {
            get {
                var result = Level + 1;
                var levelsInfo = Type.SaleableInfo;
                return levelsInfo == null || result > levelsInfo.LevelsCount ? -1 : result;
            }
        }

        public SaleableLevelInfo SaleableInfo {
            get {
                var nextLevel = NextLevel;
                // The -1 check keeps the lookup from asking past the last level, which returns
                // null instead.
                return nextLevel == -1 ? null : Type.SaleableInfo.GetLevelInfo<SaleableLevelInfo>(nextLevel);
            }
        }

        /// <summary>
        /// Returns null without saleable info or at the last level. LevelInfos is indexed by the
        /// current Level, so an unbuilt object reads entry 0. The type-wide requirements are used
        /// only at Level 0, and only when that entry lists none.
        /// </summary>
        public RequiredObject[] RequiredObjects {
            get {
                if (Type.SaleableInfo == null)
                    return null;

                if (Type.SaleableInfo.LevelsCount == Level)
                    return null;

                var levelInfo = Type.SaleableInfo.LevelInfos[Level];
                return levelInfo.RequiredObjects ?? (Level == 0 ? Type.SaleableInfo.RequiredObjects : null);
            }
        }

        /// <summary>
        /// Non-resource buildings return a zero span. For others, the remaining room is divided by
        /// the level's resource rate and read as hours: limit 1000, stored 400 and rate 150 give 4
        /// hours. A zero rate gives an infinite or undefined quotient, which TimeSpan.FromHours
        /// rejects with an exception.
        /// </summary>
        public TimeSpan GetLocalStorageFullTime() {
            if (!IsBuilding)
                throw new InvalidOperationException("isn't building");

            if (!Type.BuildingInfo.IsResource) return default(TimeSpan);

            var buildingLevel = Type.BuildingInfo.GetLevelInfo<BuildingLevelInfo>(Level);
            
            double limit = buildingLevel.LocalStorageLimit.GetAny();
            double diff = limit - BuildingInfo.LocalStorage.GetAny();
            
            return TimeSpan.FromHours(diff / buildingLevel.Resources.GetAny());
        }

        public long ConstructionSeconds {
            // Asks for the duration of building the next level, not the current one.
            get { return this.GetConstructionSeconds(Level + 1); }
        }

        public DateTime? ConstructionStartTime {
            get { return ConstructionInfo.ConstructionStartTime; }
        }

        public DateTime? ConstructionFinishTime {
            get { return ConstructionInfo.ConstructionFinishTime; }
            set { ConstructionInfo.ConstructionFinishTime = value; }
        }

        public void Update(UserEditContext user, SceneObject other) {
            // Compares before TypeId is overwritten; after the assignment below, the change could
            // no longer be seen.
            if (TypeId != other.TypeId) _type = null;

            Id = other.Id;
            TypeId = other.TypeId;

            // Both flags must be taken before the user.Update calls overwrite these parts;
            // computed afterwards, old and new would always match and no event would fire.
            var broken = IsBuilding && other.IsBuilding && BuildingInfo.Broken != other.BuildingInfo.Broken;
            var levelChanged = ConstructionInfo != null && other.ConstructionInfo != null && ConstructionInfo.Level != other.ConstructionInfo.Level;

            // These five parts merge through the user context by ref. The four parts after them
            // are replaced by reference with the other object's values.
            user.Update(ref ConstructionInfo, other.ConstructionInfo);
            user.Update(ref BuildingInfo, other.BuildingInfo);
            user.Update(ref TroopsInfo, other.TroopsInfo);
            user.Update(ref DrawingInfo, other.DrawingInfo);
            user.Update(ref ArtifactInfo, other.ArtifactInfo);
            
            GemInfo = other.GemInfo;
            TechnologyInfo = other.TechnologyInfo;

            GraphicsInfo = other.GraphicsInfo;
            HeroSkillInfo = other.HeroSkillInfo;

            if (broken) BuyableOnChanged.Enqueue();

            // Queued on every update of a hero skill, whether or not anything changed.
            if (IsHeroSkill)
                user.Hero.Skills.OnChanged.Enqueue(this);

            if (levelChanged) {
                // IsBuilding and IsTechnology are read after the merge, so they reflect the new
                // parts.
                if (IsBuilding) user.Sector.OnBuildingFinished.Enqueue(this);
                if (IsTechnology) user.Technologies.OnChanged.Enqueue(this);

                // если постройка закончилась, то прерывать её через инстант уже бессмысленно
                if (ConstructionInfo != null)
                    ConstructionInfo.InstantFinish = false;
            }
        }

        /// <summary>
        /// Combines each part in a fixed order with multiplier 397, so reordering the steps changes
        /// every hash. A missing part contributes 0. Merged parts use their own CalcHash, and the
        /// others use GetHashCode. The cached buyables are not included.
        /// </summary>
        public int CalcHash() {
            var hashCode = Id.GetHashCode();
            hashCode = (hashCode*397) ^ TypeId;

            hashCode = (hashCode*397) ^ (GraphicsInfo != null ? GraphicsInfo.GetHashCode() : 0);
            hashCode = (hashCode * 397) ^ (TechnologyInfo != null ? TechnologyInfo.GetHashCode() : 0);
            hashCode = (hashCode * 397) ^ (GemInfo != null ? GemInfo.GetHashCode() : 0);
            hashCode = (hashCode * 397) ^ (HeroSkillInfo != null ? HeroSkillInfo.GetHashCode() : 0);

            hashCode = (hashCode*397) ^ (ConstructionInfo != null ? ConstructionInfo.CalcHash() : 0);
            hashCode = (hashCode*397) ^ (BuildingInfo != null ? BuildingInfo.CalcHash() : 0);
            hashCode = (hashCode*397) ^ (TroopsInfo != null ? TroopsInfo.CalcHash() : 0);
            hashCode = (hashCode*397) ^ (DrawingInfo != null ? DrawingInfo.CalcHash() : 0);
            hashCode = (hashCode*397) ^ (ArtifactInfo != null ? ArtifactInfo.CalcHash() : 0);

            return hashCode;
        }
    }

    public static class SceneObjectFactory {
        /// <summary>
        /// The parts array starts zeroed, with one slot per part of the static type. A type with no
        /// drawing info throws NullReferenceException here. Id stays 0.
        /// </summary>
        public static SceneObject MakeDrawing(int typeId) {
            return new SceneObject {
                TypeId = typeId,
                DrawingInfo = new DrawingObjInfo {
                    DrawingParts = new int[StaticData.GetObjectType(typeId).DrawingInfo.PartsCount],
                }
            };
        }

        public static SceneObject MakeBuyingBuilding(SceneObjectTypes.SceneObjectType type) {
            // Initializer assignments run in the order written, so Type is set while
            // ConstructionInfo is still null and no OnTypeChanged event is queued. Id -1 matches
            // the other buying factories.
            var result = new SceneObject {
                Type = type,
                Id = -1,
                BuildingInfo = new BuildingObjInfo(),
                ConstructionInfo = new ConstructionObjInfo(),
                GraphicsInfo = new GraphicsObjInfo(),
            };

            // Broken is set to false only for breakable types; for others it keeps
            // BuildingObjInfo's default.
            if (type.BuildingInfo != null && type.BuildingInfo.CanBeBroken)
                result.BuildingInfo.Broken = false;

            return result;
        }

        public static SceneObject MakeBuyingBuilding(SceneObjectTypes.SceneObjectType type, int slotId) {
            var result = MakeBuyingBuilding(type);
            // Builds on the base overload, which always creates GraphicsInfo, so the slot can be
            // set directly.
            result.GraphicsInfo.SlotId = slotId;
            return result;
        }

        public static SceneObject MakeBuyingBuilding(SceneObjectTypes.SceneObjectType type, int x, int y) {
            var result = MakeBuyingBuilding(type);
            result.GraphicsInfo.X = x;
            result.GraphicsInfo.Y = y;
            return result;
        }

        /// <summary>
        /// Same as the x/y overload, plus the mirrored flag.
        /// </summary>
        public static SceneObject MakeBuyingBuilding(SceneObjectTypes.SceneObjectType type, int x, int y, bool mirrored) {
            var result = MakeBuyingBuilding(type);
            result.GraphicsInfo.X = x;
            result.GraphicsInfo.Y = y;
            result.GraphicsInfo.IsMirrored = mirrored;
            return result;
        }

        /// <summary>
        /// Count defaults to 0. As with buildings, Type is assigned before ConstructionInfo, so no
        /// type-change event is queued.
        /// </summary>
        public static SceneObject MakeBuyingTroops(SceneObjectTypes.SceneObjectType type, int count = 0) {
            return new SceneObject {
                Id = -1,
                Type = type,
                ConstructionInfo = new ConstructionObjInfo(),
                TroopsInfo = new TroopsObjInfo { Count = count },
            };
        }

        public static SceneObject MakeBuyingTechnology(SceneObjectTypes.SceneObjectType type) {
            return new SceneObject {
                Id = -1,
                Type = type,
                TechnologyInfo = new TechnologyObjInfo(),
                ConstructionInfo = new ConstructionObjInfo(),
            };
        }

        /// <summary>
        /// Produces an object with HeroSkillInfo set, so IsHeroSkill is true and Update will queue
        /// hero skill events for it.
        /// </summary>
        public static SceneObject MakeBuyingHeroSkill(SceneObjectTypes.SceneObjectType type) {
            return new SceneObject {
                Id = -1,
                Type = type,
                HeroSkillInfo = new HeroSkillObjInfo(),
                ConstructionInfo = new ConstructionObjInfo(),
            };
        }
    }
}
