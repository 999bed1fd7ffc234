/*
 * Tracks the user's caravan counts for the trade gateway: free, moving, loaded, and the capacity
 * per caravan. Set computes everything from the user's units. Subscribe re-runs Refresh, and so
 * Set, whenever a unit is added or removed or the trading offers change.
 */
using Assets.Model.Base;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Items;
using Assets.Model.Base.Gameplay.Map;
using Assets.Model.Base.Gameplay.Trading;
using Assets.Model.Base.Gameplay.Units;
using Assets.Model.Base.Gameplay.Users.Notes;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Controls;
using System.Collections.Generic;
using Assets.Model.Base.Common.Localization;

namespace Assets.ViewModel.Base.Forms.TradeGateway
{
    public class CaravansContext : RefreshableContext
    {
        public readonly IntProperty AvailableCaravans = new IntProperty();
        public readonly IntProperty LoadedCaravans = new IntProperty();
        public readonly IntProperty MovingCaravans = new IntProperty();
        public readonly IntProperty CaravansCapacity = new IntProperty();

        public CaravansContext()
        {
        }
        public void Set(UserReadContext user)
        {
            AvailableCaravans.Set(user.Units.GetFreeCaravansCount(user));
            MovingCaravans.Set(user.Units.GetMovingCaravansCount());
            // Loaded is derived as whatever is neither free nor moving. For example, 10 caravans
            // with 4 free and 3 moving gives 3 loaded. It reads the two properties set just above,
            // so those lines must run first.
            LoadedCaravans.Set(user.Units.CaravanQuantity - AvailableCaravans - MovingCaravans);
            CaravansCapacity.Set((int)user.Units.CaravanCapacity);
        }
        /// <summary>
        /// Unit state changes are not subscribed here, so the counts update only on unit add or
        /// remove and on offer changes.
        /// </summary>
        protected override void Subscribe(UserReadContext user)
        {
            Subscriber.Enable<Unit>(user.Units.OnUnitAdded);
            Subscriber.Enable<Unit>(user.Units.OnUnitRemoved);
            Subscriber.Enable<List<TradingOffer>>(user.Trading.OnOffersChanged);
            
        }

        protected override void Refresh(UserReadContext user)
        {
            Set(user);
        }
        
        

    }
}
