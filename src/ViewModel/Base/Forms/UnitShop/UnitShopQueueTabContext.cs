/*
 * Backs a unit-shop queue tab with five queue item contexts, an empty-queue flag and a
 * scroll-reset counter. Initialize binds each queue context to its troop queue group once.
 * Subscribe registers the troops-changed event, and Refresh recomputes the empty flag from the
 * troop factory's orders.
 */
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Troops;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;

namespace Assets.ViewModel.Base.Forms.UnitShop
{
    public class UnitShopQueueTabContext : RefreshableContext
    {
        public readonly UnitShopQueueItemContext InfantryQueue = new UnitShopQueueItemContext();
        public readonly UnitShopQueueItemContext ArmouredQueue = new UnitShopQueueItemContext();
        public readonly UnitShopQueueItemContext ArtilleryQueue = new UnitShopQueueItemContext();
        public readonly UnitShopQueueItemContext AerospaceQueue = new UnitShopQueueItemContext();
        public readonly UnitShopQueueItemContext BioplasmaQueue = new UnitShopQueueItemContext();
        public readonly BoolProperty IsEmptyQueue = new BoolProperty();
        public readonly IntProperty ScrollResetRevision = new IntProperty();

        protected override void Initialize(UserReadContext user)
        {
            InfantryQueue.Set(TroopsQueueGroup.Make(TroopsQueueTypeId.Infantry));
            ArmouredQueue.Set(TroopsQueueGroup.Make(TroopsQueueTypeId.Armoured));
            ArtilleryQueue.Set(TroopsQueueGroup.Make(TroopsQueueTypeId.Artillery));
            AerospaceQueue.Set(TroopsQueueGroup.Make(TroopsQueueTypeId.Aerospace));
            // BioplasmaQueue is fed by the TroopsQueueTypeId.Biochips group; no other queue uses
            // that id.
            BioplasmaQueue.Set(TroopsQueueGroup.Make(TroopsQueueTypeId.Biochips));
        }

        protected override void Subscribe(UserReadContext user)
        {
            Subscriber.Enable<Assets.Model.Base.Gameplay.Troops.Troops>(user.Troops.OnTroopsChanged);
        }

        protected override void Refresh(UserReadContext user)
        {
            // The flag is the negation, so a factory with no orders gives IsEmptyQueue true.
            IsEmptyQueue.Set(!user.Troops.Factory.HasAnyOrder());
        }

        public void InitScrollReset()
        {
            // The counter only ever grows, so every call changes the bound value even when nothing
            // else changed; for example 3 becomes 4.
            ScrollResetRevision.Set(ScrollResetRevision.Value + 1);
        }
    }
}
