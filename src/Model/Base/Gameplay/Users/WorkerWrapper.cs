/*
 * Tracks the user's construction worker slots and researcher counts. A fixed array of slots is
 * sized from static construction data, and its first AvailableCount slots are unlocked. Update
 * rebuilds slot states from the buildings currently in construction. It disables locked slots and
 * tags them with the next unlock price, keeps busy workers whose building is still in progress,
 * and frees the rest. It then gives ready workers to unmatched buildings that need one and
 * enqueues OnChanged. The read-only base holds the shared data references and the derived counts,
 * and the subclass runs Update once on construction and again on each full user refresh.
 */
using System;
using System.Linq;
using Assets.Model.Base.Common.Logging;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Common.SceneObjects;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay.Items;
using Assets.Model.Base.Gameplay.Items.Data;
using Assets.Model.Base.Gameplay.SectorScene;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Technologies;
using Assets.Model.Base.Gameplay.Users.Data;
using Assets.Model.Base.Common.Events;

namespace Assets.Model.Base.Gameplay.Users {
    /// <summary>
    /// State of one worker slot; SetState replaces state, building and price together, so a slot
    /// never keeps a stale building or price from an earlier state.
    /// </summary>
    public class WorkerInfo {
        public WorkerInfo() {
        }

        public WorkerState State           { get; private set; }
        public Resources   Price           { get; private set; }
        public SceneObject BuildingObject  { get; private set; }

        public void SetState(WorkerState newState, SceneObject buildingObject, Resources price) {
            State          = newState;
            Price          = price;
            BuildingObject = buildingObject;
        }
    }
    
    public abstract class WorkerWrapperReadOnly {
        protected static readonly ILog Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public readonly UserEvent  OnChanged   = new UserEvent("Workers.OnChanged");

        /// <summary>
        /// Slot array whose length is fixed at construction; slots with an index below
        /// ConstructionWorkersCount are unlocked, the rest are disabled by Update.
        /// </summary>
        public readonly WorkerInfo[] Workers;
        
        protected readonly ConstructionData     ConstructionData;
        protected readonly ItemsWrapper         Items;
        protected readonly TechnologyWrapper    Technologies;
        protected readonly SectorWrapper        Sector;

        public int AvailableCount {
            get { return ConstructionData.ConstructionWorkersCount; }
        }

        public int FreeWorkersCount {
            // Counts only Ready slots, so disabled and busy slots are excluded.
            get { return Workers.Count(state => state.State == WorkerState.Ready); }
        }

        public int MaxCount {
            get { return Workers.Length; }
        }

        public int RegularResearchersCount {
            get {
                // A stored count of zero or less still yields one researcher; e.g. 0 stored plus
                // the AdditionalResearcher item effect gives 1 + 1 = 2.
                int researchersCount = (ConstructionData.RegularResearchersCount > 0) ? ConstructionData.RegularResearchersCount : 1;
                int addiditionalResearcher = (Items.HasEffect(ItemEffectTypeId.AdditionalResearcher)) ? 1 : 0;
                return researchersCount + addiditionalResearcher;
            }
        }

        public int FreeResearchersCount {
            get {
                // Clamped at zero; e.g. 2 researchers with 3 technologies in progress gives 0, not
                // -1.
                int free = RegularResearchersCount - Technologies.TechnologiesInProgress;
                return free < 0 ? 0 : free;
            }
        }

        protected WorkerWrapperReadOnly(User user, UserWrapper wrapper) {
            ConstructionData   = user.GameData.ConstructionData.MustBeUpdatable();
            
            Items              = wrapper.Items;
            Technologies       = wrapper.Technologies;
            Sector             = wrapper.Sector;

            // Without static construction data the wrapper still gets one slot.
            int maxWorkersCount = (StaticData.Current.ConstructionData == null) ? 1 : StaticData.Current.ConstructionData.GetWorkerMaxCount();
            Workers = new WorkerInfo[maxWorkersCount];

            for (int i = 0; i < maxWorkersCount; ++i) {
                Workers[i] = new WorkerInfo();
            }
        }
    }

    public class WorkerWrapper : WorkerWrapperReadOnly {
        public WorkerWrapper(User user, UserWrapper sector) : base(user, sector) {
            Update();
        }

        public void UpdateOnFullUserRefresh() {
            Update();
        }

        public void Update() {
            int workersCount = Workers.Length;
            // The unlocked count must not exceed Workers.Length, because the matching loop below
            // indexes Workers with it.
            int availiableCount = ConstructionData.ConstructionWorkersCount;

            // The same next-worker price is attached to every disabled slot, indexed by how many
            // workers are unlocked; without static construction data there is no price.
            Resources price = (StaticData.Current.ConstructionData == null) ? null : StaticData.Current.ConstructionData.GetWorkerNextPrice(availiableCount);

            // Example: 5 slots with 2 unlocked disables slots 2, 3 and 4, each carrying the same
            // next-worker price.
            for (int i = availiableCount; i < workersCount; ++i) {
                Workers[i].SetState(WorkerState.Disabled, null, price);
            }

            SceneObject[] buildings = Sector.GetBuildingInConstructionProgress(true, false);

            // Only unlocked slots are matched; an unlocked slot that is not busy is ready.
            for (int i = 0; i < availiableCount; ++i) {
                WorkerInfo info = Workers[i];

                if (info.State != WorkerState.Busy) {
                    info.SetState(WorkerState.Ready, null, null);
                    continue;
                }

                if (info.State == WorkerState.Busy) {
                    bool hasConstruction = false;
                    for (int j = 0; j < buildings.Length; ++j) {
                        // Matching is by reference. The matched entry is nulled so that no second
                        // worker can claim the same building, and so the assignment loop below
                        // skips it.
                        if (ReferenceEquals(info.BuildingObject, buildings[j])) {
                            buildings[j] = null;
                            hasConstruction = true;
                            break;
                        }
                    }

                    // The worker's building is no longer in construction progress, so the slot is
                    // freed.
                    if (!hasConstruction) {
                        info.SetState(WorkerState.Ready, null, null);
                        continue;
                    }
                }
            }

            // Non-null entries left here are in-progress buildings that no worker kept.
            for (int i = 0; i < buildings.Length; ++i) {
                SceneObject building = buildings[i];

                if (building == null) {
                    continue;
                }

                if (IsBuildingNeedWorker(building)) {
                    // Takes the first ready slot in index order; if none is left, the building
                    // stays without a worker.
                    WorkerInfo infoReady = Workers.FirstOrDefault(w => w.State == WorkerState.Ready);

                    if (infoReady != null) {
                        infoReady.SetState(WorkerState.Busy, building, null);
                    }
                }
            }

            // update observers
            OnChanged.Enqueue();
        }
        
        /// <summary>
        /// A building needs a worker only when its type is functional, it is not an extractor rig,
        /// and it is not broken.
        /// </summary>
        public static bool IsBuildingNeedWorker(SceneObject b) {
            const bool isBroken = true;
            return b.Type.BuildingInfo.IsFunctional && b.TypeId != BuildingTypeId.BuildingIdExtractorRig && b.BuildingInfo.Broken != isBroken;
        }
    }
}
