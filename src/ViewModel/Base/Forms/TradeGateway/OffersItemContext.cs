/*
 * Builds the view state of one row in a trading offer list from a TradingOffer and the reading
 * user's data, and handles that row's button. Set must run first: it stores the offer that
 * ApplyDeadline, ApplyAdvantage and the button handler all read, then fills the avatar, kind,
 * caravan count, timing text and either the resource side or the drawing side. For the user's own
 * unexpired offers, Set turns on normalized refreshes, and each refresh recomputes the remaining
 * time until ApplyDeadline finds the offer expired and turns them off. A successful remove or
 * accept command raises OfferItemRemoved so the owning list can drop the row.
 */
using System;
using Assets.Model.Base;
using Assets.Model.Base.Common.Misc;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Map;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Trading;
using Assets.Model.Base.Gameplay.Trading.Commands;
using Assets.Model.Base.Gameplay.Units;
using Assets.Model.Base.Gameplay.Users.Notes;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Controls;
using Assets.ViewModel.Base.Forms.TechInfo;
using Assets.ViewModel.Base.Popups;

namespace Assets.ViewModel.Base.Forms.TradeGateway
{
    public class OffersItemContext : RefreshableContext
    {
        /// <summary>
        /// Ratio bucket stored in Advantage as its integer value; ApplyAdvantage picks Adv21 above
        /// 1.2, Adv12 below 0.8 and Adv11 otherwise.
        /// </summary>
        private enum OfferAdvantage
        {
            Adv11,
            Adv12,
            Adv21
        }

        /// <summary>
        /// Raised with this row once a remove or accept command reports success;
        /// TradingOffersContext subscribes to it to drop the row from its collection.
        /// </summary>
        public Action<OffersItemContext> OfferItemRemoved;

        public readonly AvatarContext Avatar = new AvatarContext();
        public readonly IntProperty Type = new IntProperty();
        public readonly BoolProperty IsMyOffer = new BoolProperty();
        public readonly BoolProperty OfferIsOver = new BoolProperty();
        public readonly StringProperty ButtonTitle = new StringProperty();

        public readonly ResourcesContext GainResources = new ResourcesContext();
        public readonly ResourcesContext SellResources = new ResourcesContext();
        public readonly IntProperty Advantage = new IntProperty();
        public readonly StringProperty AdvantageString = new StringProperty();
        public readonly StringProperty GainDrawingName = new StringProperty();
        public readonly StringProperty SellDrawingName = new StringProperty();
        public readonly DrawingContext GainDrawing = new DrawingContext();
        public readonly DrawingContext SellDrawing = new DrawingContext();

        public readonly IntProperty Caravans = new IntProperty();
        public readonly StringProperty AdditionalInfoTitle = new StringProperty();
        public readonly StringProperty AdditionalInfoValue = new StringProperty();
        public readonly BoolProperty ButtonEnabled = new BoolProperty(true);

        /// <summary>
        /// Set assigns this, and the other methods dereference it without a check, so Set must run
        /// before any of them.
        /// </summary>
        private TradingOffer _offer;


        public void Set(UserReadContext user, TradingOffer offer)
        {
            _offer = offer;

            var userNote = AppModel.UserNotes[_offer.UserId];

            Avatar.Set(userNote);

            // An offer counts as a drawing offer only when what it asks for is a drawing part; a
            // null DrawingPart on the search side makes it a resource offer whatever the offered
            // side holds.
            var type = _offer.SearchInfo.DrawingPart == null
                ? TradingOffersContext.OfferType.Resources
                : TradingOffersContext.OfferType.Drawings;
            Type.Set((int) type);

            IsMyOffer.Set(AppModel.UserId == _offer.UserId);
            // Runs before the branches below: for another player's offer it may fill
            // AdditionalInfoValue with the remaining time, which the delivery branch then
            // overwrites with the travel time.
            ApplyDeadline();

            var buttonLocal = IsMyOffer ? "forms-formConsulate_embassies_participantsItemRenderer_delete" : "forms-common_accept";
            ButtonTitle.Set(Localization.Get(buttonLocal));

            // Own offers show the caravan count stored in the offer; other offers show the usage
            // computed for the goods they ask for.
            Caravans.Set(IsMyOffer
                ? _offer.OfferInfo.NumberOfCaravans
                : user.ConstructionData.GetCaravanUsage(_offer.SearchInfo));

            if (IsMyOffer)
            {
                // Expired own offers get no title and no normalized refresh, because ApplyDeadline
                // has already turned refreshes off for them.
                if (OfferIsOver==false)
                {
                    AdditionalInfoTitle.Set(Localization.Get("forms-formTradeGate_tradeOfferItemRendererView_offer_old_after"));
                    Subscriber.EnableOnNormalized();
                }
            }
            else
            {
                AdditionalInfoTitle.Set(Localization.Get("forms-formTradeGate_tradeOfferItemRendererView_delivery"));
                var myPos = user.MapPos;
                var userPos = userNote.MapPos;
                // Travel time comes from a temporary Unit aimed at the offer's owner and carrying
                // the offered goods, timed from this user's map position to the owner's.
                var ts = user.Units.GetTimeSpan(new Unit {TargetUserId = userNote.Id, TradingPayload = offer.OfferInfo}, myPos, userPos, false, false);
                AdditionalInfoValue.Set(DateFormatHelper.GetDateTimeString(ts, DateFormatModes.Full));
            }

            if (Type == (int) TradingOffersContext.OfferType.Resources)
            {
                GainResources.Set(_offer.OfferInfo.Resources);
                SellResources.Set(_offer.SearchInfo.Resources);
                ApplyAdvantage();

                if (!IsMyOffer)
                {
                    // Accepting needs enough free caravans for the requested resources and enough
                    // stock to pay them.
                    ButtonEnabled.Set(user.Units.GetFreeCaravansCount(user) >= user.ConstructionData.GetCaravanUsage(_offer.SearchInfo.Resources)
                        && user.Resources.Raw.CanSubstract(_offer.SearchInfo.Resources));
                }
            }

            if (Type == (int) TradingOffersContext.OfferType.Drawings)
            {
                if (_offer.OfferInfo.DrawingPart != null)
                {
                    var gainDrawingType = StaticData.GetTechnologyForDrawing(_offer.OfferInfo.DrawingPart.TypeId);
                    GainDrawingName.Set(gainDrawingType.Name);
                    // The control receives the part index plus one, while the ownership check
                    // below uses the index unchanged to look up DrawingParts.
                    GainDrawing.Set(gainDrawingType, true, _offer.OfferInfo.DrawingPart.Part + 1, 1);
                }

                if (_offer.SearchInfo.DrawingPart != null)
                {
                    var sellDrawingType = StaticData.GetTechnologyForDrawing(_offer.SearchInfo.DrawingPart.TypeId);
                    SellDrawingName.Set(sellDrawingType.Name);
                    SellDrawing.Set(sellDrawingType, true, _offer.SearchInfo.DrawingPart.Part + 1, 1);

                    if (!IsMyOffer)
                    {
                        var myDrawingBuilding = user.Drawings.GetDrawingForTechnology(sellDrawingType.Id);
                        // Enabled only when the user holds this technology's drawing and has at
                        // least one copy of the exact part that is asked for.
                        ButtonEnabled.Set(myDrawingBuilding != null && myDrawingBuilding.DrawingInfo.DrawingParts[_offer.SearchInfo.DrawingPart.Part] > 0);
                    }
                }
            }
        }

        protected override void Refresh(UserReadContext user)
        {
        }

        /// <summary>
        /// Reached through the normalized subscription turned on in Set, and it updates the
        /// countdown alone.
        /// </summary>
        protected override void RefreshOnNormalized(UserReadContext user)
        {
            ApplyDeadline();
        }

        /// <summary>
        /// Own offers need a Yes in a confirmation box before removal, while other offers are
        /// accepted at once; in both cases the row goes away only through OfferItemRemoved after
        /// the command succeeds.
        /// </summary>
        private void OnItemBtnClick()
        {
            if (IsMyOffer)
            {
                AppViewModel.Dialogs.OpenMessageBox(Localization.Get("forms-formTradeGate_tradeOfferItemRendererView_offer_remove_confirm"),
                    new[] {new ButtonContext.AlertButtonData {Type = DialogResult.Yes}, new ButtonContext.AlertButtonData {Type = DialogResult.No}},
                    result =>
                    {
                        if (result == DialogResult.Yes)
                        {
                            new RemoveTradingOfferCmd(_offer.Id).IfOk(cmd => { OfferItemRemoved?.Invoke(this); }).Execute();
                        }
                    });
            }
            else
            {
                new AcceptTradingOfferCmd(_offer).IfOk(cmd => { OfferItemRemoved?.Invoke(this); }).Execute();
            }
        }

        private void ApplyDeadline()
        {
            var nowUtc = AppModel.ServerTime.UtcNow;
            // The offer is over once the elapsed time reaches the timeout: with a 24 hour timeout,
            // an offer placed exactly 24 hours ago already counts as over.
            OfferIsOver.Set(nowUtc - _offer.Time >= StaticData.Current.OfferObsoleteTimeout);
            
            if (OfferIsOver)
            {
                // Stops further countdown refreshes and leaves the last countdown text in place.
                Subscriber.DisableOnNormalized();
                return;
            }
            
            // Example: with a 24 hour timeout and an offer 10 hours old, 14 hours remain.
            var remain = StaticData.Current.OfferObsoleteTimeout - (nowUtc - _offer.Time);
            AdditionalInfoValue.Set(DateFormatHelper.GetDateTimeString(remain, DateFormatModes.ThreeValues));
        }

        private void ApplyAdvantage()
        {
            // If either side is missing, Advantage and AdvantageString keep whatever values they
            // had before.
            if (_offer.SearchInfo.Resources == null || _offer.OfferInfo.Resources == null)
            {
                return;
            }

            var myRes = _offer.OfferInfo.Resources.GetAny();
            var advRes = _offer.SearchInfo.Resources.GetAny();

            // Coef is the offered amount over the requested amount, each taken from GetAny; a
            // requested amount within 0.0001 of zero counts as an even ratio.
            var coef = Math.Abs(advRes) > 0.0001 ? myRes / advRes : 1d;
            // Example: 1500 offered for 1000 requested gives 1.5, so Adv21; 700 for 1000 gives
            // 0.7, so Adv12; 1100 for 1000 stays Adv11.
            if (coef > 1.2)
            {
                Advantage.Set((int) OfferAdvantage.Adv21);
            }
            else if (coef < 0.8)
            {
                Advantage.Set((int) OfferAdvantage.Adv12);
            }
            else
            {
                Advantage.Set((int) OfferAdvantage.Adv11);
            }

            // The larger side is written first as a ratio to 1, rounded to one decimal with halves
            // away from zero: 700 offered for 1000 gives 1000 / 700 ≈ 1.43, shown as 1 : 1.4.
            if (myRes > advRes)
            {
                var roundedRatio = Math.Round(myRes / advRes, 1, MidpointRounding.AwayFromZero);
                AdvantageString.Set(roundedRatio + " : 1");
            }
            else if (advRes > myRes)
            {
                var roundedRatio = Math.Round(advRes / myRes, 1, MidpointRounding.AwayFromZero);
                AdvantageString.Set("1 : " + roundedRatio);
            }
            else
            {
                AdvantageString.Set("1:1");
            }
        }
    }
}
