/*
 * Specializations of BoostItemContext that each send a boost command for their own target once the
 * base UseItem checks pass. The generic base adds an ObjectFinder for a model reference. The
 * scene-object, troops-order and unit variants create a matching finder in their constructor and
 * set the reference there, so UseConcreteItem resolves the current object through the finder at
 * use time. The biochips variant keeps a job id, and the crafting variant passes a fixed constant
 * instead of a finder.
 */
using Assets.Model.Base.Common.Misc;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Common.SceneObjects;
using Assets.Model.Base.Gameplay.Items.Data;
using Assets.Model.Base.Gameplay.Shop.Commands;
using Assets.Model.Base.Gameplay.Troops;
using Assets.Model.Base.Gameplay.Units;
using Assets.ViewModel.Base.Forms.Hero;

namespace Assets.ViewModel.Base.Forms.Boost
{
    public class BoostItemContext<TModelRef> : BoostItemContext where TModelRef : class, IUpdatable<TModelRef>
    {
        /// <summary>
        /// Assigned in the derived constructors and read in their UseConcreteItem overrides.
        /// </summary>
        protected ObjectFinderBase<TModelRef> ObjectFinder;

        public BoostItemContext(UserReadContext user, ItemType itemType, int count, BoostTypeId boostTypeId, Resources price) : base(user, itemType, count, boostTypeId, price)
        {
        }
    }

    public class SceneObjectBoostItemContext : BoostItemContext<SceneObject>
    {
        public SceneObjectBoostItemContext(UserReadContext user, ItemType itemType, int count, BoostTypeId boostTypeId, Resources price, SceneObject modelRef) : base(user, itemType, count, boostTypeId, price)
        {
            ObjectFinder = new SceneObjectFinder();
            ObjectFinder.SetObject(modelRef);
        }

        protected override void UseConcreteItem(bool shouldBuy)
        {
            // The finder's current object is passed at use time, rather than the reference given
            // to the constructor.
            new BuyBoostTdrCmd(BoostTypeId, ObjectFinder.GetCorrespondingObject(), ItemType.Id, shouldBuy).Execute();
        }
    }

    public class BiochipsBoostItemContext : BoostItemContext
    {
        private readonly int _jobId;

        public BiochipsBoostItemContext(UserReadContext user, ItemType itemType, int count, BoostTypeId boostTypeId, Resources price, int jobId)
            : base(user, itemType, count, boostTypeId, price)
        {
            _jobId = jobId;
        }

        protected override void UseConcreteItem(bool shouldBuy)
        {
            // The job id from the constructor takes the target position in the command.
            new BuyBoostTdrCmd(BoostTypeId, _jobId, ItemType.Id, shouldBuy).Execute();
        }
    }

    public class CraftingBoostItemContext : BoostItemContext
    {
        public CraftingBoostItemContext(UserReadContext user, ItemType itemType, int count, BoostTypeId boostTypeId, Resources price)
            : base(user, itemType, count, boostTypeId, price)
        {
        }

        protected override void UseConcreteItem(bool shouldBuy)
        {
            // CraftingOrderTabContext.MeaninglessMagicId is passed where the other variants pass a
            // target id.
            new BuyBoostTdrCmd(BoostTypeId, CraftingOrderTabContext.MeaninglessMagicId, ItemType.Id, shouldBuy).Execute();
        }
    }

    public class TroopsOrderBoostItemContext : BoostItemContext<TroopsOrder>
    {
        public TroopsOrderBoostItemContext(UserReadContext user, ItemType itemType, int count, BoostTypeId boostTypeId, Resources price, TroopsOrder modelRef) : base(user, itemType, count, boostTypeId, price)
        {
            ObjectFinder = new TroopsOrderFinder();
            ObjectFinder.SetObject(modelRef);
        }

        protected override void UseConcreteItem(bool shouldBuy)
        {
            // Only the order's Id is sent, and it is read from the finder's current object.
            long modelRefId = ObjectFinder.GetCorrespondingObject().Id;
            // The boost kind is always InstantTroopsOrder here, whatever BoostTypeId was given to
            // the constructor.
            new BuyBoostTdrCmd(BoostTypeId.InstantTroopsOrder, modelRefId, ItemType.Id, shouldBuy).Execute();
        }
    }

    public class UnitBoostItemContext : BoostItemContext<Unit>
    {
        public UnitBoostItemContext(UserReadContext user, ItemType itemType, int count, BoostTypeId boostTypeId, Resources price, Unit modelRef) : base(user, itemType, count, boostTypeId, price)
        {
            ObjectFinder = new UnitFinder();
            ObjectFinder.SetObject(modelRef);
        }

        protected override void UseConcreteItem(bool shouldBuy)
        {
            // Only the two movement kinds act, and any other BoostTypeId does nothing. The return
            // command takes no shouldBuy flag, so buy-and-use and use behave the same for it.
            switch (BoostTypeId)
            {
                case BoostTypeId.TroopsMovingForward:
                    new ApplyMovementBoostCmd(ObjectFinder.GetCorrespondingObject(), ItemType.Id, shouldBuy).Execute();
                    break;
                case BoostTypeId.TroopsMovingBack:
                    new UnitReturnBoostCmd(ObjectFinder.GetCorrespondingObject(), ItemType.Id).Execute();
                    break;
            }
        }
    }
}
