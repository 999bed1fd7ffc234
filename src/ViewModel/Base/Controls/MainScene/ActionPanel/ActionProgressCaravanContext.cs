/*
 * Shows one trading unit, a caravan, as an action-panel progress entry. Each refresh and each
 * click looks the unit up again through a UnitFinder, so a unit that no longer resolves makes them
 * do nothing. The static refresh sets boost state, progress, carried resource kind, direction and
 * an optional drawing icon. The normalized refresh keeps the paid-boost cost and remaining time
 * current.
 */
using System;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Troops;
using Assets.ViewModel.Base.Forms.Boost;
using Assets.Model.Base.Common.Misc;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay.Map;
using Assets.Model.Base.Gameplay.Units;
using Assets.ViewModel.Base.Forms.TradeGateway;

namespace Assets.ViewModel.Base.Controls.MainScene.ActionPanel
{
	public class ActionProgressCaravanContext : ActionProgressContextBase<Unit>
	{
		/// <summary>
		/// The finder starts with no object here. The updatable subclass binds one in
		/// TryRefreshData.
		/// </summary>
		public ActionProgressCaravanContext()
		{
			ObjectFinder = new UnitFinder();
		}

		public ActionProgressCaravanContext(Unit refToModel, UserReadContext user) : base(user)
		{
			ObjectFinder = new UnitFinder();
			ObjectFinder.SetObject(refToModel);
		}

		protected sealed override void RefreshOnNormalized(UserReadContext user)
		{
			base.RefreshOnNormalized(user);

			var caravan = ObjectFinder.GetCorrespondingObject(user);
			if (ObjectFinder.GetCorrespondingObject(user) == null)
				return;

			// Under a paid boost the cost is the gold price of an instant return. It is recomputed on
			// each refresh because it depends on the time left.
			if (BoostKind.Value == (int)BoostKindId.PaidBoost)
				BoostCost.Set(user.Shop.GetInstantUnitReturnPrice(caravan).GoldMoney);

			SetDurationText(caravan.LeftTime);
		}

		protected sealed override void RefreshStaticInfo(UserReadContext user)
		{
			var caravan = ObjectFinder.GetCorrespondingObject(user);
			if (caravan == null)
				return;

			SetBoostProperties(user, caravan);
			// The boost control is shown only for the player's own caravans.
			BoostVisibility.Set(caravan.IsMine);
			SetProgressProperties(caravan.Progress, caravan.LeftTime);
			// Resources are reduced to one type by ToResourcesType. With no payload or resources
			// the kind becomes Undefined.
			ResourceKind.Set((int)(caravan.TradingPayload != null && caravan.TradingPayload.Resources != null
				? caravan.TradingPayload.Resources.ToResourcesType()
				: ResourceTypeId.Undefined)); // set invalid resource type
			IsReturnOrder.Set(caravan.IsGoingToMySector);
			// The technology flags are reset first so a reused context drops an icon from an
			// earlier caravan.
			IsTechnology.Set(false);
			TechnologyIconUrl.Set(null);

			if (caravan.TradingPayload != null && caravan.TradingPayload.DrawingPart != null)
			{
				var drawingUnitType = StaticData.GetTechnologyForDrawing(caravan.TradingPayload.DrawingPart.TypeId);

				// The level 1 frame is used as the icon, and only when the drawing type has
				// graphics for that level.
				if (drawingUnitType != null && drawingUnitType.GraphicsInfo != null && drawingUnitType.GraphicsInfo.LevelDictionary.ContainsKey(1))
				{
					TechnologyIconUrl.Set(drawingUnitType.GraphicsInfo.LevelDictionary[1].FrameName);
					IsTechnology.Set(true);
				}
			}
		}

		public sealed override void OnActionPanelItemClicked()
		{
			if (ObjectFinder.GetCorrespondingObject() == null)
				return;

		    // A trade gateway building is required before the form opens, and the read context is
		    // disposed before opening it.
		    using (var context = Model.Base.AppModel.ReadUserOrUseCurrent())
		    {
		        if (!context.Sector.HasAnyBuilding(SceneObjectTypeId.TradeGateway))
		        {
			        Model.Base.AppModel.Notifications.Push("forms-formBlackMarket-specialOfferItemRendererView-tradeGateRequieredText");
		            return;
		        }
		    }

			AppViewModel.Forms.Open(FormType.TradeGatewayForm, new TradeGatewayContext.State
			{
				TabToOpen = TradeGatewayContext.Tab.Caravans
			});
		}

		public sealed override void OnBoostPressed()
		{
			var caravan = ObjectFinder.GetCorrespondingObject();
			if (caravan == null)
				return;

			var boostKind = BoostKind.Value;
			// A paid boost returns the caravan at once without a confirmation popup. Every other kind
			// opens the boost popup.
			switch (boostKind)
			{
				case (int)BoostKindId.PaidBoost: 
					var returnInstantlyCmd = new UnitReturnInstantlyCmd(caravan);
					returnInstantlyCmd.Execute();
					break;

				default:
					AppViewModel.OverlayForms.Open(PopupType.BoostPopup, new BoostContext.State(caravan));
					break;
			}
		}
	}
}
