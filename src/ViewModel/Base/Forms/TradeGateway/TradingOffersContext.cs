/*
 * Shows the trading offers that match the request in CurrentState and lets the user open the form
 * for making a new offer. Each Refresh calls SearchOffers, which sends GetTradingOffersCmd only
 * when no request is loading and the request's hash differs from the last one sent; on success it
 * stores the offers in the state and rebuilds one OffersItemContext per offer. Rows remove
 * themselves from ItemsCollection through OfferItemRemoved after a remove or accept succeeds. The
 * make-offer button depends on the user having at least one free caravan.
 */
using System;
using System.Collections.Generic;
using Assets.Model.Base;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Trading;
using Assets.Model.Base.Gameplay.Trading.Commands;
using Assets.Model.Base.Network.GameServer;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;

namespace Assets.ViewModel.Base.Forms.TradeGateway
{
    public class TradingOffersContext : FormContext<TradingOffersContext.State>
    {
        public enum OfferType
        {
            Resources,
            Drawings
        }

        public class State
        {
            public OfferType Type;
            public GetOffersDto GetOffersRequest;
            public List<TradingOffer> TradingData;
        }

        /// <summary>
        /// Hash of the last request sent; it is null until the first search, so the first Refresh
        /// always sends one.
        /// </summary>
        private int? _prevOffersRequestHash;

        public readonly CaravansContext CaravansInfo = new CaravansContext();

        public readonly Collection<OffersItemContext> ItemsCollection = new Collection<OffersItemContext>();
        public readonly BoolProperty MakeOfferEnabled = new BoolProperty(true);
        public readonly BoolProperty IsLoading = new BoolProperty();
        public readonly BoolProperty IsEmptyLabelShow = new BoolProperty();

        protected override void Subscribe(UserReadContext user)
        {
            Subscriber.Enable<List<TradingOffer>>(user.Trading.OnOffersChanged);
        }

        protected override void Initialize(UserReadContext user)
        {
            CanGoBack.Set(true);
        }

        protected override void Refresh(UserReadContext user)
        {
            SearchOffers();

            CaravansInfo.Set(user);
            UpdateButtonsState(user);
        }

        private void OnGotoMakeOfferClick()
        {
            // The resource form receives the current filters as its selections, while the drawing
            // form receives the whole request.
            if (CurrentState.Type == OfferType.Resources)
            {
                AppViewModel.Forms.Open(FormType.MakeResourcesOfferForm, new MakeResourcesOfferContext.State
                {
                    AlienSelected = CurrentState.GetOffersRequest.OfferTypeFilter,
                    MySelected = CurrentState.GetOffersRequest.SearchTypeFilter
                });
            }
            else
            {
                AppViewModel.Forms.Open(FormType.MakeDrawingsOfferForm, new MakeDrawingsOfferContext.State
                {
                    GetOffersRequest = CurrentState.GetOffersRequest
                });
            }
        }

        private void SearchOffers()
        {
            // Turned off before any request; both Refresh and the finish callback set it again
            // from the free caravan count.
            MakeOfferEnabled.Set(false);
            if (IsLoading.Value) return;

            var currHash = CurrentState.GetOffersRequest.GetHashCode();
            // The hash is recorded before the command runs, so a request with the same hash is not
            // sent again until the request changes, whatever the earlier outcome.
            if (_prevOffersRequestHash == currHash) return;
            _prevOffersRequestHash = currHash;

            new GetTradingOffersCmd(CurrentState.GetOffersRequest)
                .IfStarting(_ => { IsLoading.Set(true); })
                .IfOk(cmd =>
                {
                    var dto = ((GetTradingOffersCmd) cmd).Response.Dto;

                    CurrentState.TradingData = dto.Offers;

                    FillUpOffers();
                })
                .IfFinished(_ =>
                {
                    // No user is passed into this callback, so it opens a read of its own and
                    // disposes it at the end of the block.
                    using (var user = AppModel.ReadUser())
                    {
                        UpdateButtonsState(user);
                    }

                    IsLoading.Set(false);
                })
                .Execute();
        }

        private void UpdateButtonsState(UserReadContext user)
        {
            MakeOfferEnabled.Set(user.Units.GetFreeCaravansCount(user) > 0);
        }

        private void FillUpOffers()
        {
            // Old rows are cleared first, and the new ones are set in a single call once all of
            // them are built.
            this.ItemsCollection.Clear();

            var list = new List<OffersItemContext>();

            using (var user = AppModel.ReadUserOrUseCurrent())
            {
                foreach (var offer in CurrentState.TradingData)
                {
                    var item = new OffersItemContext();
                    item.OfferItemRemoved += OnItemRemoved;
                    item.Set(user, offer);
                    list.Add(item);
                }
            }

            this.ItemsCollection.Set(list);

            // Shows the empty label when the response held no offers.
            IsEmptyLabelShow.Set(this.ItemsCollection.Count == 0);
        }

        private void OnItemRemoved(OffersItemContext item)
        {
            // Matches by reference and removes only the first match; a row that is not in the list
            // leaves it unchanged.
            for (var i = 0; i < ItemsCollection.Count; i++)
            {
                if (ItemsCollection[i] == item)
                {
                    ItemsCollection.Remove(i);
                    break;
                }
            }
        }
    }
}
