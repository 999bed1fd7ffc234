/*
 * Drives the caravans tab of the trade gateway, which has an on-the-way list and an
 * awaiting-offers list. Refresh updates the caravan counts and then rebuilds only the list for the
 * selected tab. Changing TabIndex rebuilds through SetTab with a fresh read of the user.
 * On-the-way rows are built by grouping moving trading units by offer id, so one row pairs the
 * user's unit with the other side's. Units with no offer become rows of their own. ObsoleteCount
 * is written both by CalculateObsoleteCount and by FetchMyOffers.
 */
using Assets.Model.Base;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Map;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Trading;
using Assets.Model.Base.Gameplay.Units;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using System.Collections.Generic;
using System.Linq;

namespace Assets.ViewModel.Base.Forms.TradeGateway
{
    public class CaravansTabContext : RefreshableContext
    {
        public readonly CaravansContext CaravansInfo = new CaravansContext();
        public readonly BoolProperty IsEmptyLabelShow = new BoolProperty();
        public readonly Collection<CaravansItemContext> OnTheWayItemsCollection = new Collection<CaravansItemContext>();
        public readonly Collection<OffersItemContext> AwaitingItemsCollection = new Collection<OffersItemContext>();
        public readonly IntProperty TabIndex = new IntProperty();
        public readonly IntProperty ObsoleteCount = new IntProperty();
        
        public CaravansTabContext()
        {
            
        }
        protected override void Subscribe(UserReadContext user)
        {
            Subscriber.Enable<List<TradingOffer>>(user.Trading.OnOffersChanged);
            Subscriber.Enable<Unit>(user.Units.OnUnitAdded);
            Subscriber.Enable<Unit>(user.Units.OnUnitRemoved);
            Subscriber.Enable<Unit>(user.Units.OnUnitStateChanged);
        }
        protected override void Initialize(UserReadContext user)
        {
            // Rebuilds the list whenever the selected tab changes, not only on model events.
            TabIndex.OnChange += SetTab;
        }
        protected override void Refresh(UserReadContext user)
        {
            CaravansInfo.Set(user);
            UpdateToCurrentTab(user);
        }

        /// <summary>
        /// Counts offers whose age has reached the static obsolete timeout. For example, with a 60
        /// s timeout, offers placed 30 s and 90 s ago give a count of 1.
        /// </summary>
        public void CalculateObsoleteCount(UserReadContext user)
        {
            int obosoleteCount = 0;
            var serverTime = AppModel.ServerTime.UtcNow;
            foreach (var item in user.Trading.Offers)
            {
                var obosolete = serverTime - item.Time >= StaticData.Current.OfferObsoleteTimeout;
                if (obosolete)
                {
                    obosoleteCount++;
                }
            }
            this.ObsoleteCount.Set(obosoleteCount);
        }

        private void SetTab()
        {
            using (var user = AppModel.ReadUser())
            {
                UpdateToCurrentTab(user);
            }
        }

        /// <summary>
        /// A tab index other than 0 or 1 rebuilds neither list.
        /// </summary>
        private void UpdateToCurrentTab(UserReadContext user)
        {
            switch ((Tabs)TabIndex.Value)
            {
                case Tabs.OnTheWay:
                    FetchMyCaravans(user);
                    break;
                case Tabs.Awaiting:
                    FetchMyOffers(user);
                    break;
            }
            UpdateEmptyLabel();
        }

        private void UpdateEmptyLabel()
        {
            switch ((Tabs)TabIndex.Value)
            {
                case Tabs.OnTheWay:
                    IsEmptyLabelShow.Set(OnTheWayItemsCollection.Count == 0);
                    break;
                case Tabs.Awaiting:
                    IsEmptyLabelShow.Set(AwaitingItemsCollection.Count == 0);
                    break;
            }
        }

        private void FetchMyCaravans(UserReadContext user)
        {
            var caravansContexts = new List<CaravansItemContext>();
            var containedPairs = new Dictionary<long, CaravansItemContext.ItemData>();  //offerId + item data             
            var unpairableData = new List<CaravansItemContext.ItemData>();
            var units = user.Units.GetUnits(UnitFilterTypeId.Trading, UnitFilterStateId.Moving, UnitFilterOwnerId.Any, Model.Base.Gameplay.Troops.TroopsOrderId.All);
            // Units are visited from last to first, so the user's and other side's units are
            // matched in that order.
            for (int i = units.Count - 1; i >= 0; i--)
            {
                var u = units[i];
                // A unit with no offer payload cannot be grouped and gets its own row.
                if (u.TradingOfferPayload == null)
                {
                    var data = new CaravansItemContext.ItemData();
                    ApplyUnitToItem(u, data);
                    unpairableData.Add(data);                    
                    continue;
                }
                // Units that have an offer payload but no trading payload are skipped.
                if (u.TradingPayload != null)
                {
                    var pair = containedPairs.FirstOrDefault(ou => ou.Key == u.TradingOfferPayload.OfferId);
                    // FirstOrDefault returns a default pair (key 0, null value) when the offer id
                    // is new. A stored pair always has non-null data, so it never equals the
                    // default.
                    if (pair.Equals(new KeyValuePair<long, CaravansItemContext.ItemData>()))
                    {
                        var data = new CaravansItemContext.ItemData();
                        ApplyUnitToItem(u, data);
                        containedPairs.Add(u.TradingOfferPayload.OfferId, data);
                    }
                    else
                    {
                        // Fills the other side of an existing pair. A later unit on the same side
                        // replaces the earlier one.
                        CaravansItemContext.ItemData item = pair.Value;
                        ApplyUnitToItem(u, item);
                    }
                }                
            }
            // Paired rows are added before unpaired ones.
            foreach (var pair in containedPairs)
            {
                var context = new CaravansItemContext();
                context.Set(user, pair.Value);
                caravansContexts.Add(context);
            }
            foreach (var data in unpairableData)
            {
                var context = new CaravansItemContext();
                context.Set(user, data);
                caravansContexts.Add(context);
            }
            
            OnTheWayItemsCollection.Set(caravansContexts);
        }

        private void ApplyUnitToItem(Unit unit, CaravansItemContext.ItemData data)
        {
            // Units owned by the logged-in user go on the My side. Every other unit goes on the
            // Their side.
            if (unit.OwnerUserId == AppModel.UserId)
            {
                data.MyUnit = unit;
            }
            else
            {
                data.TheirUnit = unit;
            }
        }

        private void FetchMyOffers(UserReadContext user)
        {

            var contexts = new List<OffersItemContext>();
            int obosoleteCount = 0;

            foreach (var item in user.Trading.Offers)
            {
                var context = new OffersItemContext();
                context.Set(user, item);
                contexts.Add(context);
                // Counts offers by each row's OfferIsOver flag, and the total overwrites
                // ObsoleteCount below.
                if(context.OfferIsOver)
                {
                    obosoleteCount++;
                }
            }
            
            AwaitingItemsCollection.Set(contexts);
            ObsoleteCount.Set(obosoleteCount);
        }

        private enum Tabs
        {
            /// <summary>
            /// Values match TabIndex, which is cast to this enum.
            /// </summary>
            OnTheWay = 0, Awaiting = 1
        }
    }
}
