/*
 * Holds one queued troops order, with short JSON keys for each stored field. The counting
 * constructor sets PendingCount equal to TotalCount and creates a fresh ConstructionInfo. Type and
 * queue type are looked up from static data by TypeId on every read. Update copies another order's
 * state into this one, and CalcHash folds the same fields into one number so two states can be
 * compared.
 */
using System;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay.Common.SceneObjects.Info;
using Assets.Model.Base.Gameplay.Normalization;
using Assets.Model.Base.Gameplay.Static;
using Json;

namespace Assets.Model.Base.Gameplay.Troops
{
    /// <summary>
    /// One order in the training queue: TotalCount units of one type, of which PendingCount are
    /// not built yet. The construction period is that of the unit now being built.
    /// </summary>
    public class TroopsOrder : INConstructible, IUpdatable<TroopsOrder>
    {
        [JsonAttribute("i")]
        public long Id;
        [JsonAttribute("t")]
        public int TypeId;
        [JsonAttribute("c")]
        public long TotalCount;
        [JsonAttribute("p")]
        public long PendingCount;
        [JsonAttribute("ci")]
        public ConstructionObjInfo ConstructionInfo;

        /// <summary>
        /// Boost time bought with an item, spent when the order is next normalized.
        /// </summary>
        [JsonAttribute("bt")]
        public TimeSpan? BoostTime;
        [JsonAttribute("bn")]
        public DateTime? BoostNormalizationTime;

        /// <summary>
        /// Set by an instant buy: the next finish completes every pending unit.
        /// </summary>
        [JsonAttribute("fa")]
        public bool FinishAll;

        /// <summary>
        /// Leaves ConstructionInfo null; IsInProgress, Update and CalcHash allow for that, but the
        /// start and finish time properties do not.
        /// </summary>
        public TroopsOrder()
        {
        }

        public TroopsOrder(long id, int typeId, long count)
        {
            Id = id;
            TypeId = typeId;
            TotalCount = count;
            // A new order has nothing built yet, so every unit is pending.
            PendingCount = count;
            ConstructionInfo = new ConstructionObjInfo();
        }

        public SceneObjectType Type
        {
            get { return StaticData.GetObjectType(TypeId); }
        }

        public TroopsQueueTypeId TroopsQueueType
        {
            get { return Type.TroopsInfo.TroopsQueueType; }
        }

        public bool IsInProgress
        {
            get { return ConstructionInfo != null && ConstructionInfo.IsInProgress; }
        }

        /// <summary>
        /// Exposes the same field, so code working through INConstructible reads and replaces this
        /// order's ConstructionInfo.
        /// </summary>
        ConstructionObjInfo INConstructible.ConstructionInfo
        {
            get { return ConstructionInfo; }
            set { ConstructionInfo = value; }
        }

        /// <summary>
        /// Seconds to build one unit of the order.
        /// </summary>
        public long ConstructionSeconds
        {
            get { return this.GetConstructionSeconds(); }
        }

        public DateTime? ConstructionStartTime
        {
            get { return ConstructionInfo.ConstructionStartTime; }
        }

        public DateTime? ConstructionFinishTime
        {
            get { return ConstructionInfo.ConstructionFinishTime; }
            set { ConstructionInfo.ConstructionFinishTime = value; }
        }

        public void Update(UserEditContext user, TroopsOrder other)
        {
            Id = other.Id;
            TypeId = other.TypeId;
            TotalCount = other.TotalCount;
            PendingCount = other.PendingCount;
            BoostTime = other.BoostTime;
            BoostNormalizationTime = other.BoostNormalizationTime;
            FinishAll = other.FinishAll;
            // The existing ConstructionInfo is updated in place, so anything holding it sees the
            // new values; only when it is null is the other order's instance adopted and then
            // shared by both orders.
            if (ConstructionInfo == null)
                ConstructionInfo = other.ConstructionInfo;
            else
                ConstructionInfo.Update(user, other.ConstructionInfo);
        }

        public int CalcHash()
        {
            // Each step multiplies by 397 and XORs in the next field, so field order changes the
            // result. For example, Id 1 and TypeId 5 give 1 * 397 ^ 5 = 392.
            var hash = Id.GetHashCode();
            hash = hash * 397 ^ TypeId;
            hash = hash * 397 ^ TotalCount.GetHashCode();
            hash = hash * 397 ^ PendingCount.GetHashCode();
            hash = hash * 397 ^ BoostTime.GetHashCode();
            hash = hash * 397 ^ BoostNormalizationTime.GetHashCode();
            hash = hash * 397 ^ FinishAll.GetHashCode();
            // A null ConstructionInfo adds 0, as a null nullable field does.
            hash = hash * 397 ^ (ConstructionInfo != null ? ConstructionInfo.CalcHash() : 0);
            return hash;
        }
    }
}
