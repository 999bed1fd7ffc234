/*
 * Builds the bindable view of one depository item and handles the player clicking to activate it.
 * Set copies the item type's texts, weight, count and activation state into properties. For items
 * already running, Set also fills the progress and countdown values. Refresh recomputes the
 * remaining-time text whenever the user's time normalizes. OnActivate runs checks that depend on
 * the item kind before sending ActivateItemCmd. A check either blocks with a notification, or
 * opens a Yes/No dialog whose Yes sends the same command later.
 */
using Assets.Model.Base;
using Assets.Model.Base.Common.Misc;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Units;
using Assets.Model.Base.Gameplay.Items.Commands;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Troops;
using Assets.Model.Base.Gameplay.Users.Data;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Popups;
using Assets.Model.Base.Gameplay.Quests.Data;
using System;
using System.Linq;
using Assets.Model.Base.Gameplay.EntityEffects.Data;
using Assets.Model.Base.Gameplay.Alliances.Data;
using Assets.ViewModel;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Gameplay.Items.Data;
using Assets.Model.Base.Gameplay.Map;
using UnityEngine;
using System.Collections.Generic;

namespace Assets.ViewModel.Base.Forms.Depository
{
	/// <summary>
	/// One depository slot; instances are created per item object by the tab context and grouped in
	/// pairs for display.
	/// </summary>
	public class DepositoryItemContext : RefreshableContext
	{
		public readonly IntProperty TypeId = new IntProperty();
		public readonly StringProperty Name = new StringProperty();
		public readonly StringProperty Description = new StringProperty();
		public readonly StringProperty CapacityDescription = new StringProperty();
		public readonly IntProperty Weight = new IntProperty();
		public readonly BoolProperty CanBeActivated = new BoolProperty();
		public readonly BoolProperty IsActive = new BoolProperty();
		public readonly FloatProperty StartValue = new FloatProperty();
		public readonly FloatProperty LeftTime = new FloatProperty();
		public readonly StringProperty Duration = new StringProperty();
		public readonly BoolProperty ShowDuration = new BoolProperty();
		public readonly ItemContext Item = new ItemContext();


		/// <summary>
		/// Cached by FillDataFromItemType so the click handler can inspect kind and effect without
		/// the item object; it stays null until Set succeeds.
		/// </summary>
		private ItemType _itemType;
		private ItemObject _itemObject;

		public DepositoryItemContext()
		{
		}

		/// <summary>
		/// Items with no object or no type are ignored, leaving every property at its default; the
		/// object is stored before filling because FillDataFromItemType also reads the field.
		/// </summary>
		public void Set(UserReadContext user, ItemObject itemObject)
		{
			if (itemObject == null || itemObject.Type == null)
				return;

			this._itemObject = itemObject;
			this.FillDataFromItemType(user, _itemObject);
		}

		protected override void Subscribe(UserReadContext user)
		{
			// Normalization ticks drive Refresh, which keeps the Duration countdown moving while
			// the form is open.
			Subscriber.Enable(user.Normalization.OnNormalized);
		}

		protected override void Refresh(UserReadContext user)
		{
			// Returns early until Set has stored a typed item; items without a finish time have no
			// countdown to update.
			if (_itemObject == null || _itemObject.Type == null)
			{
				return;
			}

			if (!_itemObject.FinishesAt.HasValue)
				return;

			// Remaining time is the finish time minus the normalized current time, formatted in
			// short mode.
			this.Duration.Set(DateFormatHelper.GetDateTimeString(_itemObject.FinishesAt.Value - user.Normalization.Time, DateFormatModes.Short, false, false, false));
		}

		private void FillDataFromItemType(UserReadContext user, ItemObject itemObject)
		{
			this._itemType = itemObject.Type;
			this.TypeId.Set(itemObject.Type.Id);
			this.Name.Set(itemObject.Type.GraphicsInfo.Name);
			this.Description.Set(itemObject.Type.GraphicsInfo.Description);
			this.CapacityDescription.Set(itemObject.Type.GraphicsInfo.CapacityDescription);
			// Computed before Item.Set because the activate callback handed to Item depends on it.
			this.CanBeActivated.Set(this.IsActivateButtonVisible(itemObject));
			this.Weight.Set(itemObject.Type.Weight);
			// The count comes from the user's item store by object id; the fourth argument is true
			// only for items not yet activated, and the callback is passed only when activation is
			// allowed at this point.
			this.Item.Set(itemObject.Type, user.Items.GetItemsCount(itemObject.Id), true, !_itemObject.ActivatedAt.HasValue, CanBeActivated ? ActivateItem : (Action)null);

			// Runs last, so for an already running item it overrides CanBeActivated to false after
			// the values above are set.
			SetActiveItemData(user, itemObject);
		}

		/// <summary>
		/// Activation must be allowed by the type, and hero energy, hero experience and skill reset
		/// kinds never show the button here.
		/// </summary>
		private bool IsActivateButtonVisible(ItemObject itemObject)
		{
			if (!itemObject.Type.CanBeActivated)
				return false;

			if (itemObject.Type.KindId == ItemKindId.HeroEnergy)
				return false;

			if (itemObject.Type.KindId == ItemKindId.HeroExperience)
				return false;

			if (itemObject.Type.KindId == ItemKindId.HeroSkillReset)
				return false;

			return true;
		}

		private void SetActiveItemData(UserReadContext user, ItemObject itemObject)
		{
			// Needs both timestamps; otherwise IsActive, StartValue, LeftTime and ShowDuration
			// keep their previous values.
			if (!itemObject.ActivatedAt.HasValue || !itemObject.FinishesAt.HasValue)
				return;

			this.IsActive.Set(true);
			this.CanBeActivated.Set(false);

			var leftTime = itemObject.FinishesAt - user.Normalization.Time;
			// This difference is negative once activation is in the past, so its absolute value
			// below is the elapsed time.
			var passed = itemObject.ActivatedAt - user.Normalization.Time;
			// Fraction of the run already elapsed: activated at 10:00, finishing at 12:00, now
			// 10:30 gives 1800 / 7200 = 0.25.
			var total = Math.Abs(passed.Value.TotalSeconds) / (itemObject.FinishesAt.Value - itemObject.ActivatedAt.Value).TotalSeconds;

			this.StartValue.Set((float)total);
			this.LeftTime.Set((float)leftTime.Value.TotalSeconds);
			this.ShowDuration.Set(true);
		}

		/// <summary>
		/// Returns true at the first daily quest not in Completed state; an empty daily list yields
		/// false.
		/// </summary>
		private bool HasNotComplitedDailyQuests(UserReadContext user)
		{
			List<QuestState> dailyQuests = user.Quests.GetDailyQuests().ToList();
			foreach (QuestState item in dailyQuests)
			{
				if (item.StateId != QuestStateId.Completed)
					return true;
			}
			return false;
		}

		/// <summary>
		/// Counts daily quests in Completed state; an empty list yields 0.
		/// </summary>
		private int GetCountOfComplitedDailyQuests(UserReadContext user)
		{
			List<QuestState> dailyQuests = user.Quests.GetDailyQuests().ToList();
			int count = 0;
			foreach (QuestState item in dailyQuests)
			{
				if (item.StateId == QuestStateId.Completed)
					count++;
			}
			return count;
		}

		public void ActivateItem()
		{
			OnActivate();
		}

		//обработка клика
		protected void OnActivate()
		{
			// The read context is disposed at the end of this block, before the final command is
			// sent, and the dialog callbacks do not use it.
			using (var user = AppModel.ReadUserOrUseCurrent())
			{
				// Resource items first check whether adding the resources can be saved; if not, a
				// Yes/No warning is shown and the command runs only on Yes.
				if (this._itemType.KindId == ItemKindId.Resources)
				{
					if (!UsersHelper.CheckResourcesAddSave(_itemType.Resources))
					{
						AppViewModel.Dialogs.OpenMessageBox(
							$"{Localizer.Instance.Localize("forms-formItems_resourcesWarning_title")}\n\n" +
							$"{Localizer.Instance.Localize("forms-formItems_resourcesWarning_message")}",
							DialogResult.Yes | DialogResult.No,
							true,
							delegate (DialogResult result)
							{
								if (result == DialogResult.Yes)
								{
									this.ExecuteCommand(TypeId);
								}
							});

						return;
					}
				}

				if (this._itemType.KindId == ItemKindId.Troops)
				{
					// Troop items warn only when the sector's money mining stat is negative and
					// the user is above the skilled level; both must hold.
					if (user.EntityEffects.GetSectorStat(EntityStatKindId.SectorMiningMoney).GetValue(true) < 0 && user.Experience.Level > StaticData.Current.SkilledUserLevel)
					{
						AppViewModel.Dialogs.OpenMessageBox(
							Localizer.Instance.Localize("quests_claimReward_troops_warning_message"),
							DialogResult.Yes | DialogResult.No,
							true,
							delegate (DialogResult result)
							{
								if (result == DialogResult.Yes)
								{
									this.ExecuteCommand(TypeId);
								}
							});

						return;
					}
				}

				if (this._itemType.KindId == ItemKindId.Artifact)
				{
					// An artifact needs an active arsenal of at least level 1; without one the
					// click is refused with no dialog.
					if (user.Sector.HasActiveBuilding(BuildingTypeId.BuildingIdArsenal, 1) == false)
					{
						AppModel.Notifications.Push("forms-depositoryForm_artifactItem_sectorDoesNotHaveArsenal");

						return;
					}

					// When temporary artifact storage is full, the player confirms first; on Yes
					// the command is sent.
					if (user.ArtifactData.IsTemporaryStorageFull())
					{
						AppViewModel.Dialogs.OpenMessageBox(
							Localization.Get("forms-formItems_artifactWillBeRemoved_message"),
							new ButtonContext.AlertButtonData[]
							{
								new ButtonContext.AlertButtonData(){ Type = DialogResult.Yes },
								new ButtonContext.AlertButtonData(){ Type = DialogResult.No },
							},
							delegate (DialogResult result)
							{
								if (result == DialogResult.Yes)
								{
									this.ExecuteCommand(TypeId);
								}
							});

						return;
					}
				}

				// Effect items go through the checks in this order, and the first that returns
				// false stops activation; CheckEffects runs last, so its confirmation appears only
				// after every hard refusal has passed.
				if (this._itemType.KindId == ItemKindId.ItemEffect)
				{
					if (!CheckCaravansCapacity(user))
						return;

					if (!CheckExtraFavouriteUsers(user))
						return;

					if (!CheckAllianceExtension(user))
						return;

					if (!CheckSectorShield(user))
						return;

					if (!CheckDailyQuest(user))
						return;

					if (!CheckEffects(user))
						return;
				}
			}

			// Reached only when no branch above returned early, so exactly one command is sent per
			// click or per Yes answer.
			this.ExecuteCommand(TypeId);
		}

		/// <summary>
		/// Sends the item type id taken from TypeId, not the object id.
		/// </summary>
		private void ExecuteCommand(int id)
		{
			new ActivateItemCmd(id).Execute();
		}

		private bool CheckCaravansCapacity(UserReadContext user)
		{
			// Caravan capacity items require at least one trade gate building in the sector.
			if (this._itemType.EffectTypeId == ItemEffectTypeId.CaravansCapacity && this._itemType.EffectTypeId.HasValue)
			{
				if (user.Sector.HasAnyBuilding(BuildingTypeId.BuildingIdTradeGate) == false)
				{
					AppModel.Notifications.Push("forms-depositoryForm_caravansCapacityItem_sectorDoesNotHaveTradeGate");

					return false;
				}
			}

			return true;
		}

		private bool CheckExtraFavouriteUsers(UserReadContext user)
		{
			if (this._itemType.EffectTypeId == ItemEffectTypeId.ExtraFavouriteUsers && this._itemType.EffectTypeId.HasValue)
			{
				// Refused once the extra favourite count already equals or exceeds the static
				// maximum.
				if (user.KnownUsers.ExtraFavoriteUsersCount >= StaticData.Current.KnownUsersData.MaxExtraFavoriteUsersLimit)
				{
					AppModel.Notifications.Push("forms-depositoryForm_notesMemotyItem_extraFavouriteUsersLimitReached");

					return false;
				}
			}

			return true;
		}

		private bool CheckAllianceExtension(UserReadContext user)
		{
			if (this._itemType.EffectTypeId == ItemEffectTypeId.AllianceExtension)
			{
				if (!user.Alliance.HasAlliance)
				{
					AppModel.Notifications.Push("forms-depositoryForm_mobilizerItem_hasNoAlliance");
					return false;
				}
				// The cap is the default alliance size plus the maximum extra members; with 30 and
				// 10, a limit already at 40 is refused.
				if (user.Alliance.HasAlliance && user.Alliance.Membership.MembersLimit >= StaticData.Current.AllianceData.DefaultAllianceSize + StaticData.Current.AllianceData.MaxExtraMembers)
				{
					AppModel.Notifications.Push("forms-depositoryForm_mobilizerItem_allianceMembersCountRiched");
					return false;
				}
				// Trainee and recruit ranks are both refused, each with its own notification key.
				if (user.Alliance.HasAlliance && user.Alliance.CurrentMember.RankId == AllianceMemberRankId.Trainee)
				{
					AppModel.Notifications.Push("forms-depositoryForm_mobilizerItem_allianceCurrentMemberIsTrainee");

					return false;
				}

				if (user.Alliance.HasAlliance && user.Alliance.CurrentMember.RankId == AllianceMemberRankId.Recruit)
				{
					AppModel.Notifications.Push("Alliance_CannotDoActionWhenTrialPeriodIsNotFinished");

					return false;
				}
			}

			return true;
		}

		private bool CheckEffects(UserReadContext user)
		{
			// Applies to every effect item: if a similar effect is already active the player
			// confirms, and false is returned so the caller does not also send the command.
			if (user.Items.HasSimilarEffect(_itemType))
			{
				AppViewModel.Dialogs.OpenMessageBox(
					Model.Base.Common.Localization.Localizer.Instance.Localize("forms-formItems_alreadyHaveEffect_message"),
					DialogResult.Yes | DialogResult.No,
					true,
					delegate (DialogResult result)
					{
						if (result == DialogResult.Yes)
						{
							this.ExecuteCommand(TypeId);
						}
					});
				return false;
			}

			return true;
		}

		private bool CheckSectorShield(UserReadContext user)
		{
			if (this._itemType.EffectTypeId == ItemEffectTypeId.SectorShield)
			{
				// Checks run in this order: novice protection, troops on the move (raid locations
				// excluded), enemy troops in the sector, and finally an existing shield.
				if (user.Experience.IsUserUnderNoviceProtection())
				{
					AppModel.Notifications.Push("forms-formItems_cannotActivateWhileUnderNoviceProtection_message");

					return false;
				}

				if (user.Units.GetMovingUnitsExcludeRaidLocations().Count() != 0)
				{
					AppModel.Notifications.Push("forms-formItems_cannotActivateWhileTroopsOutgoing_message");

					return false;
				}

				var units = user.Units.GetUnits(UnitFilterTypeId.Troops, UnitFilterStateId.InThisSector, UnitFilterOwnerId.Enemy, TroopsOrderId.All);

				// Any enemy troop unit in this sector with a target-sector state counts as
				// occupation and blocks the shield.
				bool hasStateInTargetSector = units.Any(unit => unit.StateInTargetSector != null);
				if (hasStateInTargetSector)
				{
					AppModel.Notifications.Push("forms-formItems_cannotActivateWhileOccupied_message");

					return false;
				}

				// An existing shield does not block; it asks for confirmation and sends the
				// command only on Yes.
				if (user.Items.HasEffect(ItemEffectTypeId.SectorShield))
				{
					AppViewModel.Dialogs.OpenMessageBox(
						Localizer.Instance.Localize("forms-formItems_alreadyUnderPeaceShield_message"),
						DialogResult.Yes | DialogResult.No,
						true,
						delegate (DialogResult result)
						{
							if (result == DialogResult.Yes)
							{
								this.ExecuteCommand(TypeId);
							}
						});

					return false;
				}
			}

			return true;
		}

		private bool CheckDailyQuest(UserReadContext user)
		{
			if (this._itemType.EffectTypeId == ItemEffectTypeId.DailyQuestRefreshA ||
				this._itemType.EffectTypeId == ItemEffectTypeId.DailyQuestRefreshP ||
				this._itemType.EffectTypeId == ItemEffectTypeId.DailyQuestComplete)
			{
				// All three daily quest effects need user level 10 or higher.
				if (user.Experience.Level < 10)
				{
					AppModel.Notifications.Push("popups-depository_toLowLevel");
					return false;
				}
			}

			if (this._itemType.EffectTypeId == ItemEffectTypeId.DailyQuestRefreshA)
			{
				if (!user.Alliance.HasAlliance)
				{
					AppModel.Notifications.Push("popups-depository_hasNoClan");
					return false;
				}
			}

			// Completing a quest needs at least one daily quest still not completed.
			if (this._itemType.EffectTypeId == ItemEffectTypeId.DailyQuestComplete)
			{
				if (!HasNotComplitedDailyQuests(user))
				{
					AppModel.Notifications.Push("popups-depository_hasNoOperations");
					return false;
				}
			}

			if (this._itemType.EffectTypeId == ItemEffectTypeId.DailyQuestRefreshA ||
				this._itemType.EffectTypeId == ItemEffectTypeId.DailyQuestRefreshP)
			{
				// Both refresh effects are refused once 10 or more daily quests are completed.
				if (GetCountOfComplitedDailyQuests(user) >= 10)
				{
					AppModel.Notifications.Push("popups-depository_toManyRewards");
					return false;
				}
			}

			return true;
		}
	}
}
