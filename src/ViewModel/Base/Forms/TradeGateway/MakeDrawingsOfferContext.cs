/*
 * Builds a drawings trade offer in which the player picks one owned part to give and one part to
 * receive. Refresh prepares an empty offer, fills caravan info and the selection menus, and
 * preselects parts from the request the form was opened with. Selection changes then decide
 * whether the submit button is enabled. Submitting sends the offer through AddTradingOfferCmd,
 * shows a notification and goes back on success.
 */
using Assets.Model.Base;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Alliances.Data;
using Assets.Model.Base.Gameplay.Technologies;
using Assets.Model.Base.Gameplay.Trading;
using Assets.Model.Base.Gameplay.Trading.Commands;
using Assets.Model.Base.Gameplay.Units.Payloads;
using Assets.Model.Base.Gameplay.Users.Data;
using Assets.Model.Base.Network.GameServer;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;

namespace Assets.ViewModel.Base.Forms.TradeGateway
{
	public class MakeDrawingsOfferContext : FormContext<MakeDrawingsOfferContext.State>
	{
		public class State
		{
			/// <summary>
			/// Its offered filter presets the alien side and its searched filter presets the
			/// player's side, matching how DrawingsTabContext builds the request.
			/// </summary>
			public GetOffersDto GetOffersRequest;
		}

		public readonly CaravansContext CaravansInfo = new CaravansContext();
		public readonly DrawingsSelectionContext DrawingsSelection = new DrawingsSelectionContext();
		public readonly BoolProperty ButtonEnabled = new BoolProperty(false);

		private bool _successfulOffer = false;
		private TradingOffer _offer = new TradingOffer();

		public MakeDrawingsOfferContext() { }

		protected override void Initialize(UserReadContext user)
		{
			CanGoBack.Set(true);
		}

		protected override void Refresh(UserReadContext user)
		{
			MakeOffer(user);
			CaravansInfo.Set(user);
			DrawingsSelection.Init(user);
			DrawingsSelection.StateChaged = OnSelectionStateChanged;
			// Only the first part of each filter is used, and only when its type id maps to a
			// technology.
			if (CurrentState != null && CurrentState.GetOffersRequest != null)
			{
				int? alienDrawingType = null;
				int? alienDrawingPart = null;
				if (CurrentState.GetOffersRequest.DrawingPartsOfferedFilter != null &&
					CurrentState.GetOffersRequest.DrawingPartsOfferedFilter.Count > 0)
				{
					DrawingPart alienDrawingPartTemp = CurrentState.GetOffersRequest.DrawingPartsOfferedFilter[0];
					if (alienDrawingPartTemp != null)
					{
						var tech = Assets.Model.Base.Gameplay.Static.StaticData.GetTechnologyForDrawing(alienDrawingPartTemp.TypeId);
						if (tech != null)
						{
							alienDrawingType = alienDrawingPartTemp.TypeId;
							alienDrawingPart = alienDrawingPartTemp.Part;
						}
					}
				}

				int? myDrawingType = null;
				int? myDrawingPart = null;
				if (CurrentState.GetOffersRequest.DrawingPartsSearchedFilter != null &&
					CurrentState.GetOffersRequest.DrawingPartsSearchedFilter.Count > 0)
				{
					DrawingPart myPart = CurrentState.GetOffersRequest.DrawingPartsSearchedFilter[0];
					if (myPart != null)
					{
						var tech = Assets.Model.Base.Gameplay.Static.StaticData.GetTechnologyForDrawing(myPart.TypeId);
						if (tech != null)
						{
							myDrawingType = myPart.TypeId;
							myDrawingPart = myPart.Part;
						}
					}
				}

				DrawingsSelection.SetStartingExchangeTechPart(alienDrawingType, alienDrawingPart, myDrawingType, myDrawingPart);
			}

			// The value is 0 when at least one caravan is available and 1 otherwise.
			DrawingsSelection.EnoughCaravansState.Set(CaravansInfo.AvailableCaravans > 0 ? 0 : 1);
		}

		/// <summary>
		/// Both parts must be non-null, which needs a technology chosen on each side. The alien
		/// part becomes the searched part and the player's part the offered one. The button stays
		/// disabled while the command runs and is re-enabled when it finishes, whatever the
		/// outcome.
		/// </summary>
		void OnMakeOfferClick()
		{
			var alienSearch = DrawingsSelection.GetAlienPart();

			var drawingInfo = DrawingsSelection.GetMyPart();
			if (alienSearch == null || drawingInfo == null)
			{
				return;
			}

			_offer.SearchInfo.DrawingPart = alienSearch;
			_offer.OfferInfo.DrawingPart = drawingInfo;
			_offer.Time = AppModel.ServerTime.UtcNow;

			new AddTradingOfferCmd(_offer)
				.IfStarting(cmd =>
				{
					ButtonEnabled.Set(false);
					_successfulOffer = false;
				})
				.IfOk(cmd =>
				{
					// After success the sent offer object is replaced by a new one.
					_offer = new TradingOffer();
					_successfulOffer = true;
				})
				.IfError(cmd =>
				{
					_successfulOffer = false;
				})
				.IfFinished(cmd =>
				{
					ButtonEnabled.Set(true);
					if (_successfulOffer)
					{
						AppModel.Notifications.Push("forms-formChangeDraws_exchange_success",
							NotificationGroupId.Rewards);
						OnBackClick();
					}
				})
				.Execute();
		}

		/// <summary>
		/// Gives the offer fresh payloads, the user id and the caravan speed. It runs at the start
		/// of every Refresh.
		/// </summary>
		private void MakeOffer(UserReadContext user)
		{
			_offer.OfferInfo = new TradingPayload();
			_offer.SearchInfo = new TradingPayload();
			_offer.UserId = user.Id;
			_offer.OfferInfo.CaravanSpeed = user.Units.CaravanSpeed;
		}

		void OnSelectionStateChanged()
		{
			DrawingPart self = DrawingsSelection.GetMyPart();
			DrawingPart alien = DrawingsSelection.GetAlienPart();
			// Enabled only when both sides name a specific part rather than the -1 "all" entry and
			// a caravan is available.
			ButtonEnabled.Set(self != null && alien != null && self.Part != -1 && alien.Part != -1 && CaravansInfo.AvailableCaravans.Value > 0);
			DrawingsSelection.EnoughCaravansState.Set(CaravansInfo.AvailableCaravans > 0 ? 0 : 1);
		}
	}
}
