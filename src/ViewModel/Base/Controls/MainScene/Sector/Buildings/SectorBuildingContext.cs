/*
 * Holds one sector building's id and keeps an inner info context whose class suits the building's
 * type. Ordinary buildings get the clicker context, walls and detectors the leveled context, and
 * decor or unknown types the plain info context. Set(long) records the id, reads the type and
 * marks the context for resubscription. Subscribe then watches the building's removal and type
 * change, or its addition if it is absent. Refresh reuses or replaces the inner context and hands
 * it the id. Set(int, position) instead builds a context straight from a type id and a position.
 */
using System.Linq;

using Assets.Model.Base;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;

namespace Assets.ViewModel.Base.Controls.MainScene.Sector.Buildings {
    public class SectorBuildingContext : RefreshableContext, ISettableContext<long> {
        #region Enums
        public enum SectorBuildingContextType {
            WithClicker,
            Decor,
            LeveledDecor
        }
        #endregion

        #region Fields
        /// <summary>
        /// A value of 0 means no building, and Set, Subscribe and Refresh all return early in that
        /// case.
        /// </summary>
        private long _building;

        public readonly VariableContext<SectorBuildingInfoContext> 
            Context = new VariableContext<SectorBuildingInfoContext>(null);
        #endregion

        #region Properties
        public SectorBuildingContextType ContextType { get; private set; }

        /// <summary>
        /// Stays -1 until a type is known, and HasInfoContext relies on that.
        /// </summary>
        public int TypeId { get; private set; }
        #endregion

        public SectorBuildingContext() {
            TypeId = -1;
        }

        public bool IsOre() {
            return TypeId == BuildingTypeId.BuildingIdUraniumOre ||
                   TypeId == BuildingTypeId.BuildingIdTitaniumOre;
        }

        public bool HasInfoContext {
            get { return TypeId > -1 && Context.Value != null && Context.Value.Building.Value != null; }
        }


        #region Methods
        public void Set(long value) {
            // Passing the same id again does nothing. Passing 0 clears the id but leaves TypeId,
            // ContextType and the inner context as they were.
            if (_building == value) {
                return;
            }

            _building = value;

            if (_building == 0) {
                return;
            }

            using (AppModel.ReadUserOrUseCurrent()) {
                // If no building is found, TypeId keeps its previous value, which starts at -1.
                var so = AppModel.ResidentUserContext.Sector.GetBuilding(_building);

                if (so != null) {
                    TypeId = so.TypeId;
                }
            }

            ContextType = GetCurrentNeededContextType(TypeId);
          
            MarkAsDirtyAndResubscribe();
        }

        /// <summary>
        /// Used without a building id: it always creates a fresh inner context and leaves _building
        /// untouched.
        /// </summary>
        public void Set(int buildingTypeId, SectorBuildingPos position)
        {
            TypeId = buildingTypeId;
            ContextType = GetCurrentNeededContextType(TypeId);
            Context.SetValue(CreateNewContext());
            Context.Value.Set(TypeId, position);
        }

        public void Destroy()
        {
            Context.SetValue(null);
        }
        
        protected sealed override void Subscribe(UserReadContext user) {
            if (_building == 0) {
                return;
            }

            var so = user.Sector.GetBuilding(_building);
            if (so != null) {
                // The id is copied into a local so the removal filter matches the building as it
                // was at subscription time. When the building is absent, the subscription waits
                // for an addition with the matching id.
                long building = so.Id;
                TypeId = so.TypeId;
                Subscriber.Enable(user.Sector.OnBuildingsRemoved, o => building == o.Id);
                Subscriber.Enable(so.ConstructionInfo.Constructable.OnTypeChanged);
            } else {
                Subscriber.Enable(user.Sector.OnBuildingsAdded, o => _building == o.Id);
            }
        }
        protected sealed override void Refresh(UserReadContext user)
        {
            if (_building == 0)
            {
                return;
            }

            // The passed user is replaced, so the lookup always uses ResidentUserContext's sector.
            user = AppModel.ResidentUserContext;

            // An existing context is reused only while its class still matches the needed type.
            var building = user.Sector.GetBuilding(_building);
            if (building != null)
            {
                TypeId = building.TypeId;
            }
            ContextType = GetCurrentNeededContextType(TypeId);
            // The existing context is reused only on an exact runtime-class match. For example, a
            // building whose type changes from decor to an ordinary building gets a new
            // SectorBuildingClickerContext.
            var curContext = Context.Value != null && Context.Value.GetType() == GetContextClass(ContextType)
                ? Context.Value
                : CreateNewContext();
            
            curContext.Set(_building);
            Context.SetValue(curContext);

            if (building != null)
            {
                var isDefence = BuildingTypeId.BuildingIdsDefence.Contains(building.TypeId);
                var isDefenceForSingleLvl = building.MaxLevel == 1;
                // Level info is hidden for defence types and for any building whose maximum level
                // is 1.
                curContext.HideLevelInfo(isDefence || isDefenceForSingleLvl);
            }
        }
        
        private SectorBuildingContextType GetCurrentNeededContextType(int typeId)
        {
            var objType = Model.Base.Gameplay.Static.StaticData.GetObjectType(typeId);

            // A type missing from StaticData, a non-building or a decor building all fall back to
            // Decor.
            if (objType == null || (!objType.IsBuilding||objType.BuildingInfo.IsDecor))
            {
                return SectorBuildingContextType.Decor;
            }
            
            if (BuildingTypeId.BuildingIdsWalls.Contains(typeId) ||
                BuildingTypeId.BuildingIdsDetectors.Contains(typeId))
            {
                return SectorBuildingContextType.LeveledDecor;
            }
            
            return SectorBuildingContextType.WithClicker;
        }

        private System.Type GetContextClass(SectorBuildingContextType type)
        {
            // Must map types the same way as CreateNewContext, or the reuse check in Refresh fails
            // and a new context is built on every refresh.
            switch (type)
            {
                case SectorBuildingContextType.WithClicker:
                    return typeof(SectorBuildingClickerContext);
                case SectorBuildingContextType.LeveledDecor:
                    return typeof(SectorBuildingLeveledContext);
                default:
                    return typeof(SectorBuildingInfoContext);
            }
        }

        SectorBuildingInfoContext CreateNewContext()
        {
            switch (ContextType)
            {
                case SectorBuildingContextType.WithClicker:
                    return new SectorBuildingClickerContext();
                case SectorBuildingContextType.LeveledDecor:
                    return new SectorBuildingLeveledContext();
                default:
                    return new SectorBuildingInfoContext();
            }
        }
        #endregion
    }
}
