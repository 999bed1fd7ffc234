using Assets.Model.Base.Common.Misc;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Items.Data;
using Assets.Model.Base.Gameplay.Units;
using Assets.ViewModel.Base.Common.Contextes;

namespace Assets.ViewModel.Base.Forms.Boost
{
    /// <summary>
    /// Boost for a moving unit: items speed it up on its way, and a unit on its way back can also
    /// be returned at once for crystals. The unit is looked up again each time, so its live state
    /// is used.
    /// </summary>
    public class UnitBoostUpdater : BoostUpdater<Unit>
    {
        public UnitBoostUpdater(BoostContext context, Unit modelRef, RefreshableContextSubscriber subscriber)
            : base(context, modelRef, subscriber)
        {
            ObjectFinder = new UnitFinder();
            ObjectFinder.SetObject(modelRef);

            if (modelRef != null)
            {
                BoostType = modelRef.StateMovingBack != null ? BoostTypeId.TroopsMovingBack : BoostTypeId.TroopsMovingForward;
            }
        }

        public override void Subscribe(UserReadContext user)
        {
            Unit unit = ModelRef;
            if (unit == null)
            {
                return;
            }

            var combinedId = unit.GetCombinedId();
            Subscriber.Enable<Unit>(user.Units.OnUnitStateChanged, u => u.GetCombinedId() == combinedId);
            Subscriber.Enable<Unit>(user.Units.OnUnitRemoved, u => u.GetCombinedId() == combinedId);
        }

        public override void ExecuteCmdIfNeeded()
        {
            Unit unit = ModelRef;
            if (unit == null || unit.StateMovingBack == null)
            {
                return;
            }

            new UnitReturnInstantlyCmd(unit).Execute();
        }

        /// <summary>
        /// Only the way back can be bought out; the way forward costs nothing here and is boosted
        /// by items alone.
        /// </summary>
        public override Resources GetBoostCost(UserReadContext user)
        {
            Unit unit = ModelRef;
            return unit != null && unit.StateMovingBack != null
                ? user.Shop.GetInstantUnitReturnPrice(unit)
                : new Resources();
        }

        protected override void UpdateSpecificProperties(UserReadContext user)
        {
            Unit unit = ModelRef;
            if (unit == null)
            {
                return;
            }

            UpdateStartValueAndLeftTime(unit.Progress, unit.LeftTime);
        }

        protected override ConstructionViewModelInfo GetConstructionInfo(UserReadContext user)
        {
            Unit unit = ModelRef;
            if (unit == null)
            {
                return null;
            }

            return new ConstructionViewModelInfo(unit.ArrivalTime - unit.TravelTime, unit.ArrivalTime);
        }

        protected override BoostItemContext CreateBoostItemContext(UserReadContext user, ItemType itemType, int count, BoostTypeId boostTypeId, Resources price)
        {
            return new UnitBoostItemContext(user, itemType, count, boostTypeId, price, ModelRef);
        }
    }
}
