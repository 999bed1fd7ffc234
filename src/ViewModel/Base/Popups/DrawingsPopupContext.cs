/*
 * Backs the popup for one technology drawing part. Refresh derives flags, texts and prices from
 * the passed-in state and from static drawing data, and the click handlers turn them into
 * exchange, sell or buy actions. Refresh caches the drawing scene object type in _drawingsSot.
 * OnExchangeClick, ExecuteCommandAndClose and OnBuyClick later read that field, so they rely on
 * Refresh having run for the current state. The handlers also read the HasDrawing flag and the
 * Price and BuyPrice resources that Refresh sets.
 */
using System.Linq;
using Assets.Model.Base;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay.Shop.BlackMarket.Commands;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Technologies;
using Assets.Model.Base.Gameplay.Technologies.Commands;
using Assets.Model.Base.Gameplay.Users.Data;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Controls;
using Assets.ViewModel.Base.Forms.TechInfo;
using Assets.ViewModel.Base.Forms.TradeGateway;

namespace Assets.ViewModel.Base.Popups
{
    public class DrawingsPopupContext : PopupContextRefreshable<DrawingsPopupContext.State>
    {
        /// <summary>
        /// Input for one popup instance, describing which technology's drawing is shown and where
        /// the player stands with it; Refresh reads every field.
        /// </summary>
        public class State
        {
            public SceneObjectType TechSoType;
            public int PartNumber;
            public int Count;
            public bool IsCollected;
            public bool IsLearned;
            public bool HasDrawings;
        }

        /// <summary>
        /// Drawing scene object type that Refresh looks up from TechSoType; it stays null until the
        /// first refresh because Set does nothing.
        /// </summary>
        private SceneObjectType _drawingsSot;

        public readonly StringProperty TitleText = new StringProperty();
        public readonly StringProperty InfoText = new StringProperty();
        /// <summary>
        /// Sell price of one part. It is only refreshed when the player owns a real drawing, so
        /// otherwise it keeps whatever it last held.
        /// </summary>
        public readonly ResourcesContext Price = new ResourcesContext();
        /// <summary>
        /// Black-market purchase price, refreshed on every Refresh and checked against crystals in
        /// OnBuyClick.
        /// </summary>
        public readonly ResourcesContext BuyPrice = new ResourcesContext();

        public readonly BoolProperty CanBeBought = new BoolProperty();
        public readonly BoolProperty HasDrawing = new BoolProperty();
        public readonly BoolProperty IsAvailable = new BoolProperty();
        public readonly BoolProperty IsFakeDrawing = new BoolProperty();
        public readonly BoolProperty IsSellPriceVisible = new BoolProperty();

        public readonly DrawingContext Drawing = new DrawingContext();

        protected override void Set()
        {
        }

        protected override void Subscribe(UserReadContext user)
        {
            // Registers the daily-events change signal with the base class subscriber.
            Subscriber.Enable(AppModel.DailyEvents.OnDailyEventsChanged);
        }

        protected override void Refresh(UserReadContext user)
        {
            _drawingsSot = StaticData.GetDrawingForTechnology(CurrentState.TechSoType.Id);

            // Buying is possible only when the drawing defines a non-empty per-part price; a null
            // price counts as not purchasable.
            CanBeBought.Set(_drawingsSot.DrawingInfo.PricePerPart != null && !_drawingsSot.DrawingInfo.PricePerPart.IsEmpty());
            Drawing.Set(
                CurrentState.TechSoType,
                CurrentState.IsCollected,
                CurrentState.PartNumber,
                CurrentState.Count,
                CurrentState.IsLearned,
                false,
                null);

            HasDrawing.Set(CurrentState.HasDrawings);
            // A drawing whose DrawingsIncluded is set is treated as fake: it shows the technology
            // description and never gets a sell price.
            IsFakeDrawing.Set(_drawingsSot.DrawingInfo.DrawingsIncluded);
            IsAvailable.Set(GetAvailability(user));
            // Must come after the three flags above, since it combines their new values; the sale
            // is visible only for an owned, real, available drawing.
            IsSellPriceVisible.Set(HasDrawing && !IsFakeDrawing && IsAvailable);

            TitleText.Set(_drawingsSot.Name);
            BuyPrice.Set(user.Shop.GetBlackMarketPrice(_drawingsSot.Id, _drawingsSot));

            // Runs after every flag is set, because GetPopupDescription picks its text from them.
            InfoText.Set(GetPopupDescription());

            if (!IsFakeDrawing && HasDrawing)
            {
                Price.Set(user.Technologies.GetDrawingPartSellPrice(user, CurrentState.TechSoType.Id));
            }
        }

        /// <summary>
        /// A learned technology is always available. Otherwise it is available only when its id
        /// matches one of the nearest unlearned technologies that have drawings.
        /// </summary>
        private bool GetAvailability(UserReadContext user)
        {
            if (CurrentState.IsLearned)
            {
                return true;
            }
            
            var result = false;

            var nearestUnlearnedTechnologies = user.Technologies.GetNearestUnlearnedTechnologiesWithDrawings();
            foreach (var technology in nearestUnlearnedTechnologies)
            {
                if (CurrentState.TechSoType.Id != technology.Id)
                {
                    continue;
                }

                result = true;
                break;
            }

            return result;
        }

        /// <summary>
        /// The checks run in priority order. For example, an owned, real, available drawing skips
        /// the buy branch and gets the sell text. An unowned drawing that is not available falls
        /// through to the not-available text.
        /// </summary>
        private string GetPopupDescription()
        {
            if (IsFakeDrawing)
            {
                return CurrentState.TechSoType.Description;
            }
            
            if (!HasDrawing && IsAvailable)
            {
                return Localizer.Instance.Localize("forms-alertTechExchange-buy_description");
            }

            if(IsSellPriceVisible)
            {
                return Localizer.Instance.Localize("forms-alertTechExchange-sell_description");
            }

            return !IsAvailable 
                ? Localizer.Instance.Localize("forms-alertTechExchange-not_available_yet") 
                : CurrentState.TechSoType.Description;
        }

        public void OnExchangeClick()
        {
            using (var user = AppModel.EditUser())
            {
                // Exchange needs a trade gate in the sector; without one a notification is pushed
                // and the popup stays open. The edit scope is disposed before the popup closes.
                if (!user.Sector.HasAnyBuilding(BuildingType.TradeGate))
                {
                    AppModel.Notifications.Push("forms-formBlackMarket-specialOfferItemRendererView-tradeGateRequieredText", NotificationGroupId.None);
                    return;
                }
            }

            ClosePopup();

            // A collected part is offered as the player's own drawing and an uncollected one as
            // the other side's. Both pass the part number minus one, so part 1 becomes 0.
            AppViewModel.Forms.Open(FormType.TradeGatewayForm,
                                    CurrentState.IsCollected
                                        ? new TradeGatewayContext.State
                                          {
                                              TabToOpen = TradeGatewayContext.Tab.Technologies,
                                              MyDrawingId = _drawingsSot.Id,
                                              MyPartNumber = Drawing.PartNumber - 1
                                          }
                                        : new TradeGatewayContext.State
                                          {
                                              TabToOpen = TradeGatewayContext.Tab.Technologies,
                                              AlienDrawingId = _drawingsSot.Id,
                                              AlienPartNumber = Drawing.PartNumber - 1
                                          });
        }

        public void OnSellClick()
        {
            if (!HasDrawing)
            {
                return;
            }

            // When the resource check for adding the sale proceeds fails, the player must answer
            // Yes before the sale runs; No does nothing further.
            if (!Model.Base.Common.Misc.UsersHelper.CheckResourcesAddSave(Price.Resources))
            {
                AppViewModel.Dialogs.OpenMessageBox(
                                                    Localizer.Instance.Localize("drawingPopup_sell_resources_warning_message"),
                                                    DialogResult.Yes | DialogResult.No,
                                                    true,
                                                    result =>
                                                    {
                                                        if (result == DialogResult.Yes)
                                                        {
                                                            ExecuteCommandAndClose();
                                                        }
                                                    });
                return;
            }

            ExecuteCommandAndClose();
        }

        private void ExecuteCommandAndClose()
        {
            // The popup closes first. _drawingsSot and Drawing are still read afterwards to build
            // the part, using the same minus-one numbering as the other commands.
            ClosePopup();
            var drawingPart = new DrawingPart
            {
                TypeId = _drawingsSot.Id,
                Part = Drawing.PartNumber - 1
            };
            new SellDrawingCmd(drawingPart).Execute();
        }

        public void OnBuyClick()
        {
            // A drawing the player already has cannot be bought again from here.
            if (HasDrawing)
            {
                return;
            }

            using (var user = AppModel.ReadUserOrUseCurrent())
            {
                // Players below the black-market minimal level get a message and the purchase
                // stops.
                if (user.Experience.Level < StaticData.Current.BlackMarketData.DrawingsMinimalUserLevel)
                {
                    AppViewModel.Dialogs.OpenMessageBox(
                                                        Localizer.Instance.Localize("dialogs-buyDrawingDialog_minimalUserLevelHaveNotReached", StaticData.Current.BlackMarketData.DrawingsMinimalUserLevel)
                         );
                    return;
                }
            }

            // If the crystal check fails, the popup is closed by type instead of through
            // ClosePopup, and no purchase is made.
            if (!Model.Base.Common.Misc.MiniBankHelper.CheckAndShowMissingCrystalsPopup(BuyPrice.Resources))
            {
                AppViewModel.Popups.Close(PopupType.DrawingsPopup);
                return;
            }

            new BuyBlackMarketOfferCmd(_drawingsSot.Id, Drawing.PartNumber - 1).Execute();

            ClosePopup();
        }

        public void ClosePopup()
        {
            Close(false);
        }
    }
}
