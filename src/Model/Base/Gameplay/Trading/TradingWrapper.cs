/*
 * Wraps the user's trading center offer list for reading and editing. The read-only base takes the
 * trading center and construction data when it is built. It exposes the offers as a read-only view
 * and checks whether a user can meet their side of an offer. The editable subclass adds offers and
 * removes them by id. After each change it enqueues the whole current list on OnOffersChanged, so
 * listeners get the full state rather than a delta.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Assets.Model.Base.Common.Errors;
using Assets.Model.Base.Common.Events;
using Assets.Model.Base.Gameplay.Users;
using Assets.Model.Base.Gameplay.Users.Data;

namespace Assets.Model.Base.Gameplay.Trading
{
    public abstract class TradingWrapperReadOnly
    {
        protected TradingWrapperReadOnly(User user, UserWrapper wrapper)
        {
            TradingCenter = user.GameData.TradingCenter.MustBeUpdatable();
            ConstructionData = user.GameData.ConstructionData.MustBeUpdatable();
            User = wrapper;
        }

        public ReadOnlyCollection<TradingOffer> Offers
        {
            get { return TradingCenter.Offers.AsReadOnly(); }
        }

        public void ValidateOffer(UserReadContext user, TradingOffer offer)
        {
            // The offer's owner is checked against what it offers, and anyone else against what it
            // searches for. Resources, the drawing part and caravans are checked in that order,
            // and the first one that fails throws.
            var logic = user.Id == offer.UserId ? offer.OfferInfo : offer.SearchInfo;
            if (logic.Resources != null && !user.Resources.IsEnough(logic.Resources))
                throw new ClientLogicException(ErrorCode.Generic_NotEnoughResources, "Not enough resources");

            if (logic.DrawingPart != null && !User.Drawings.HasDrawingPart(logic.DrawingPart))
                throw new ClientLogicException(ErrorCode.Drawing_NotFound, "Drawing not found");

            if (!ConstructionData.ValidateCaravans(user, logic))
                throw new ClientLogicException(ErrorCode.Trading_NotEnoughCaravans, "Not enough caravans");
        }

        protected TradingCenter TradingCenter;

        protected ConstructionData ConstructionData;
        
        protected UserWrapper User;

        public UserEvent<List<TradingOffer>> OnOffersChanged = 
            new UserEvent<List<TradingOffer>>("Trading.OnTroopsChanged");
    }

    public class TradingWrapper : TradingWrapperReadOnly
    {
        public TradingWrapper(User user, UserWrapper wrapper)
            : base(user, wrapper)
        {}

        public void AddOffer(TradingOffer offer)
        {
            TradingCenter.Offers.Add(offer);
            OnOffersChanged.Enqueue(TradingCenter.Offers);
        }

        /// <summary>
        /// Returns null and raises no event when no offer has the id; only the first match is
        /// removed.
        /// </summary>
        public TradingOffer RemoveOffer(long offerId)
        {
            var offers = TradingCenter.Offers;
            var index = offers.FindIndex(o => o.Id == offerId);
            if (index < 0)
                return null;
            var offer = offers[index];
            offers.RemoveAt(index);
            OnOffersChanged.Enqueue(TradingCenter.Offers);
            return offer;
        }
    }
}
