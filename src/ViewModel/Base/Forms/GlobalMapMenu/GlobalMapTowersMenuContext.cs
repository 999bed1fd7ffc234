using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Locations.Notes;
using Assets.Model.Base.Gameplay.Troops;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Forms.Wonder;
using System;
using Assets.Model.Base;
using Assets.Model.Base.Gameplay.Units;
using Assets.Model.Base.Gameplay.UserInteractions;
using Assets.Views.Base.Forms;

namespace Assets.ViewModel.Base.Forms.GlobalMapMenu
{
	/// <summary>
	/// Shared base for tower and wonder popups; subclasses supply OpenTower for the "open" button.
	/// </summary>
	public abstract class GlobalMapTowersMenuContext : GlobalMapMenuContext<LocationNote>
	{
		public readonly WonderKingContext KingData = new WonderKingContext();
		public readonly IntProperty HasOwner = new IntProperty();
		public readonly StringProperty OwnerName = new StringProperty();
		public readonly StringProperty MissileStrikesAvailable = new StringProperty();
		public readonly BoolProperty IsMissileStrikeEnable = new BoolProperty();

		protected override void RefreshOnNormalized(UserReadContext user)
		{
			MissileStrikesAvailable.Set(user.Interactions.GetAggressiveActionsCount(ActionType.MissileStrike));
		}

		protected override void Refresh(UserReadContext user)
		{
			IsMissileStrikeEnable.Set(AppModel.Settings.Features.IsMissilesEnabled);
			MissileStrikesAvailable.Set(user.Interactions.GetAggressiveActionsCount(ActionType.MissileStrike));
		}

		public void TrySendTroops(TroopsOrderId orderId)
		{
			using (var user = AppModel.ReadUser())
			{
				// The map object type depends on whether the note is a wonder; SendTroops runs
				// only when the check's callback reports success.
				AppViewModel.UserInteractions.CheckAction(user, Note.IsWonder ? MapObjectTypeId.Wonder : MapObjectTypeId.UnitLocation, Note.Id, orderId, result =>
				{
					if (result) 
					{
						SendTroops(orderId);
					}
				});
			}
		}

		private void SendTroops(TroopsOrderId orderId)
		{
			ClosePopup();
			// The send form receives the note id forced negative, so a positive or negative
			// Note.Id both yield the same negative target (7 or -7 both become -7).
			SendTroopsForm.ForwardSending(Math.Abs(Note.Id) * -1, orderId);
		}

		public void ClosePopup()
		{
			Close();
		}

		public void OnReinforcement()
		{
			TrySendTroops(TroopsOrderId.Reinforcement);
		}

		public void OnInvade()
		{
			TrySendTroops(TroopsOrderId.Occupation);
		}

		public void OnIntelligence()
		{
			TrySendTroops(TroopsOrderId.Intelligence);
		}

		public void OnSendMissileStrikeClick()
		{
			TrySendTroops(TroopsOrderId.MissileStrike1);
		}

		public void OnOpenTowerClick()
		{
			// The popup closes even when the model is inactive; the tower form opens only while
			// AppModel.IsActive.
			ClosePopup();
			if (AppModel.IsActive)
			{
				OpenTower();
			}
		}

		public abstract void OpenTower();
	}
}
