/*
 * Runs the drawings tab of the trade gateway. It shows caravan info and the drawing selection and
 * keeps the chosen parts in the shared form state, so each refresh restores them. It opens the
 * trading offers form with filters built from that selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Dependencies.Utility;
using Assets.Model.Base;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Technologies;
using Assets.Model.Base.Gameplay.Trading.Commands;
using Assets.Model.Base.Gameplay.Users.Data;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Controls.DropDown;

namespace Assets.ViewModel.Base.Forms.TradeGateway
{
	public class DrawingsTabContext : RefreshableContext
	{
		public readonly CaravansContext CaravansInfo = new CaravansContext();
		public readonly DrawingsSelectionContext DrawingsSelection = new DrawingsSelectionContext();
		public readonly BoolProperty SearchEnabled = new BoolProperty(true);
		private TradeGatewayContext.State _formState = null;

		public DrawingsTabContext()
		{
		}

		/// <summary>
		/// A null state is ignored, so any state set earlier is kept.
		/// </summary>
		public void Set(TradeGatewayContext.State state)
		{
			if (state != null)
			{
				_formState = state;
			}
		}

		protected override void Refresh(UserReadContext user)
		{
			CaravansInfo.Set(user);
			DrawingsSelection.Init(user);
			if (_formState != null)
			{
				DrawingsSelection.SetStartingExchangeTechPart(_formState.AlienDrawingId, _formState.AlienPartNumber, _formState.MyDrawingId, _formState.MyPartNumber);
			}
			
			// This is assigned rather than added, so FillInfo is the only listener. It is attached
			// only after the saved selection has been restored.
			DrawingsSelection.StateChaged = FillInfo;
			SearchEnabled.Set(true);
		}

		/// <summary>
		/// A filter is set only for a side whose drawing and part are recorded in the form state.
		/// The alien part filters offered parts, the player's part filters searched parts, and
		/// alliance members' ids go along. Search stays disabled until the next Refresh.
		/// </summary>
		void OnSearchDrawingsClick()
		{
			SearchEnabled.Set(false);
			// Set drawing info
			List<DrawingPart> myDrawings = null;
			List<DrawingPart> alienDrawings = null;
			if (_formState.MyDrawingId != null && _formState.MyPartNumber != null)
			{
				var drawing = DrawingsSelection.GetMyPart();
				myDrawings = new List<DrawingPart> { drawing };
			}

			if (_formState.AlienDrawingId != null && _formState.AlienPartNumber != null)
			{
				var drawing = DrawingsSelection.GetAlienPart();
				alienDrawings = new List<DrawingPart> { drawing };
			}

			var allianceMates = new List<long>();
			using (var user = AppModel.ReadUser())
			{
				if (user.Alliance.HasAlliance)
				{
					allianceMates.AddRange(user.Alliance.Membership.Members.Select(member => member.UserId));
				}
			}

			var search = new TradingOffersContext.State()
			{
				Type = TradingOffersContext.OfferType.Drawings,
				GetOffersRequest = new GetOffersDto
				{
					Count = TradeGatewayContext.GetOffersCount,
					OfferTypeFilter = OfferTypeFilter.Drawings,
					SearchTypeFilter = OfferTypeFilter.Drawings,
					DrawingPartsOfferedFilter = alienDrawings,
					DrawingPartsSearchedFilter = myDrawings,
					AllianceMates = new List<long>(allianceMates)
				}
			};

			AppViewModel.Forms.Open(FormType.TradingOffersForm,search);
		}

		/// <summary>
		/// Stores drawing type ids, which are the technology id plus 100, and
		/// SetStartingExchangeTechPart maps them back to technologies. A side with nothing selected
		/// becomes null.
		/// </summary>
		private void FillInfo()
		{
			DrawingPart self = DrawingsSelection.GetMyPart();
			if (_formState != null)
			{
				_formState.MyDrawingId = self?.TypeId;
				_formState.MyPartNumber = self?.Part;
			}

			DrawingPart alien = DrawingsSelection.GetAlienPart();
			if (_formState != null)
			{
				_formState.AlienDrawingId = alien?.TypeId;
				_formState.AlienPartNumber = alien?.Part;
			}
		}
	}
}
