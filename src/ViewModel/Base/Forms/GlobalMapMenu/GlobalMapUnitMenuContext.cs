/*
 * Popup context for a moving unit on the global map, which finds the unit again on each refresh
 * through the UnitFinder kept in its State. Refresh fills the avatar, name, level and status from
 * the unit's target, then the shared timer, type, action title and hero flag. Only units aimed at
 * another player get a boost cost, and OnBoost needs that cost before it sends an instant-return
 * command.
 */
using System.Linq;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Locations.Notes;
using Assets.Model.Base.Gameplay.Raids.Data;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Units;
using Assets.Model.Base.Gameplay.Users.Notes;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Controls;
using Assets.ViewModel.Base.Controls.MainScene.Map;
using Assets.ViewModel.Base.Forms.Boost;
using Assets.ViewModel.Base.Forms.CommandCenter;
using Assets.ViewModel.Base.Forms.TradeGateway;
using Assets.Model.Base;
using Assets.Model.Base.Common.Misc;
using Assets.Model.Base.Gameplay.Raids;
using Assets.Model.Base.Gameplay.Static.Data;
using Assets.Model.Base.Network.GameServer;
using System;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;

namespace Assets.ViewModel.Base.Forms.GlobalMapMenu
{
	public class GlobalMapUnitMenuContext : PopupContextRefreshable<GlobalMapUnitMenuContext.State>
	{
		public readonly AvatarExtendedContext AvatarContext = new AvatarExtendedContext();
		public readonly StringProperty UserName = new StringProperty();
		public readonly StringProperty UserLevel = new StringProperty();
		public readonly DoubleProperty Time = new DoubleProperty();
		public readonly IntProperty UnitType = new IntProperty();
		public readonly IntProperty UserStatus = new IntProperty();
		public readonly BoolProperty IsMineUnit = new BoolProperty();
		public readonly StringProperty ActionTitle = new StringProperty();
		public readonly BoolProperty IsMovingBack = new BoolProperty();
		public readonly StringProperty BoostCost = new StringProperty();
		public readonly BoolProperty ContainsHeroSquad = new BoolProperty();

		/// <summary>
		/// Stays null until Refresh reaches the player-target branch, so OnBoost does nothing for
		/// raid or location targets.
		/// </summary>
		private Resources _boostCost;

		public GlobalMapUnitMenuContext()
		{
		}

		protected override void Set()
		{
		}

		protected override void Subscribe(UserReadContext user)
		{
		}

		protected override void RefreshOnNormalized(UserReadContext user)
		{
		}

		protected override void Refresh(UserReadContext user)
		{
			var unitRef = CurrentState.UnitFinder.GetCorrespondingObject(user);
			var unit = user.Units.GetUnit(unitRef);
			// If the unit can't be resolved or has no remaining time, every property keeps its
			// previous value.
			if (unit == null)
				return;
			if (!unit.LeftTime.HasValue)
				return;
			// Raid targets are looked up among the user's raid locations by TargetUserId and shown
			// as an unknown user.
			if (unit.TargetTypeId == MapObjectTypeId.RaidLocation)
			{
				var raidLocation = user.Raids.Locations.FirstOrDefault(r => r.Id == unit.TargetUserId);
				if (raidLocation == null)
					return;
				AvatarContext.Set(raidLocation);
				UserName.Set(raidLocation.Type.Name);
				UserLevel.Set(Localizer.Instance.Localize("controls-userProfileControl-userProfileControl_level",
					raidLocation.Level));
				UserStatus.Set((int)UserNote.UserNoteStatus.UnknownUser);
			}
			else if (unit.TargetUserId < 0)
			{
				var locationNote = AppModel.LocationNotes[-unit.TargetUserId];
				if (locationNote == null)
					return;
				AvatarContext.Set(locationNote);
				// Monsters show their skin type's name; if that skin type is not found, UserName
				// keeps its previous value.
				if (locationNote.IsMonster)
				{
					var monsterSkinType =
						StaticData.Current.MonsterData.GetMonsterSkinType(locationNote.MonsterInfo.MonsterSkinTypeId);
					if (monsterSkinType != null)
						UserName.Set(monsterSkinType.Name);
				}
				else
					UserName.Set(locationNote.Name);
				UserLevel.Set(locationNote.IsTower
					? Localizer.Instance.Localize("controls-userProfileControl-userProfileControl_level", locationNote.TowerInfo.Level)
					: string.Empty);
				UserStatus.Set((int)UserNote.UserNoteStatus.UnknownUser);
			}
			else
			{
				var userNote = AppModel.UserNotes[unit.TargetUserId];
				if (userNote == null)
					return;
				AvatarContext.Set(userNote);
				UserName.Set(userNote.UserName);
				UserLevel.Set(Localizer.Instance.Localize("controls-userProfileControl-userProfileControl_level", userNote.Level));
				UserStatus.Set((int) AppModel.UserNotes.GetUserNoteStatus(userNote, user));
				// The cost is reset on every pass, so a unit moving forward, or in neither state,
				// shows an empty cost.
				_boostCost = new Resources();
				var actualUnit = CurrentState.UnitFinder.GetCorrespondingObject(user);
				// At progress 100 the popup hands over to the previous form and returns before the
				// shared properties below are set.
				if (actualUnit.Progress == 100)
				{
					AppViewModel.Forms.OpenPrevious();
					return;
				}
				// Only a unit moving back is priced, using the shop's instant-return price, and
				// BoostCost shows that price's gold amount.
				if (actualUnit.StateMovingBack != null)
					_boostCost = user.Shop.GetInstantUnitReturnPrice(actualUnit);
				else if (actualUnit.StateMovingForward != null)
					_boostCost = new Resources();
				IsMovingBack.Set(actualUnit.StateMovingBack != null);
				BoostCost.Set((int) _boostCost.GoldMoney);
			}
			IsMineUnit.Set(CurrentState.OwnerUserId == user.Id);
			// Remaining travel time is given in seconds, e.g. 2 minutes 30 seconds gives 150.
			Time.Set(unit.LeftTime.Value.TotalSeconds);
			UnitType.Set((int)unit.FromUnit());
			ActionTitle.Set(Localizer.Instance.Localize(unit.ActionNameFromUnit()));
			ContainsHeroSquad.Set(unit.ContainsHero);
		}

		private void OnBoostButton()
		{
			using (var user = AppModel.ReadUser())
			{
				var unitRef = CurrentState.UnitFinder.GetCorrespondingObject(user);
				var unit = user.Units.GetUnit(unitRef);
				if (unit == null)
					return;
				// Opens the boost overlay for the resolved unit and then closes this popup;
				// nothing happens if the unit is gone.
				AppViewModel.OverlayForms.Open(PopupType.BoostPopup, new BoostContext.State(unit));
				Close(false);
			}
		}

		private void OnBoost()
		{
			if (!AppModel.IsActive || _boostCost == null)
				return;
			// Both the resource check and the moving-back flag must pass, so only a returning unit
			// can be brought back instantly. The popup closes once the command reports success.
			var enoughResources = MiniBankHelper.CheckAndShowMissingCrystalsPopup(_boostCost);
			if (!enoughResources || !IsMovingBack.Value)
				return;
			new UnitReturnInstantlyCmd(CurrentState.UnitFinder.GetCorrespondingObject()).IfOk(cmd => { ClosePopup(); })
				.Execute();
		}

		private void OnArrowClick()
		{
			// Caravans need a trade gate in the user's sector. Without one, a notification is
			// pushed and the popup stays open, because the return skips Close.
			if (UnitType.Value == (int) GlobalMapUnitType.Caravan)
			{
				using (var user = AppModel.ReadUser())
				{
					if (!user.Sector.HasAnyBuilding(BuildingTypeId.BuildingIdTradeGate))
					{
						AppModel.Notifications.Push("forms-formBlackMarket-specialOfferItemRendererView-tradeGateRequieredText");
						return;
					}
				}
				AppViewModel.Forms.Open(FormType.TradeGatewayForm, new TradeGatewayContext.State { TabToOpen = TradeGatewayContext.Tab.Caravans });
			}
			else
			{
				// Other units open the command center's moving-units tab on the Mine or Others
				// sub-tab, according to IsMineUnit.
				AppViewModel.Forms.Open(FormType.CommandCenterForm, new CommandCenterContext.State { TabToOpen = CommandCenterContext.Tab.MovingUnits, 
					SubTabIdx = IsMineUnit ? CommandCenterContext.SubTab.Mine : CommandCenterContext.SubTab.Others } );
			}
			Close(false);
		}

		private void OnTimeout()
		{
			Close(false);
		}

		public void ClosePopup()
		{
			Close(false);
		}

		/// <summary>
		/// Carries the unit through a UnitFinder so that Refresh can look up its current copy each
		/// time.
		/// </summary>
		public class State
		{
			public long UnitId;
			public long OwnerUserId;
			public long TargetUserId;
			public UnitFinder UnitFinder = new UnitFinder();
			public State(Unit unitRef, long unitId, long ownerId, long targetId)
			{
				UnitFinder.SetObject(unitRef);
				UnitId = unitId;
				OwnerUserId = ownerId;
				TargetUserId = targetId;
			}
		}
	}
}
