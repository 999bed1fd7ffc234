/*
 * Lists hero experience or hero energy items, chosen by State.PopupMode. Refresh clears the list
 * and looks up the hero's current level data. It then fills the title, progress and description
 * texts while collecting item types of the mode's kind, filters experience items through hero item
 * kits, and builds one row per type with a use condition. Energy rows confirm or refuse use when
 * energy is full or would overflow. The popup refreshes on the experience or energy change event
 * of the chosen mode.
 */
namespace Assets.ViewModel.Base.Popups
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Assets.Model.Base.Gameplay;
	using Assets.Model.Base.Gameplay.EntityEffects.Data;
	using Assets.Model.Base.Gameplay.Hero.Data;
	using Assets.Model.Base.Gameplay.Items.Data;
	using Assets.Model.Base.Gameplay.Static;
	using Assets.Model.Base.Gameplay.Static.Data;
	using Assets.Model.Base.Gameplay.Users.Data;
	using Assets.ViewModel.Base.Common.Contextes;
	using Assets.ViewModel.Base.Common.Contextes.Core;
	using Model.Base.Common.Localization;

	using Collection = Common.Contextes.Core.Collection<Popups.HeroBuyOrUseEnergyOrExperienceItemContext>;

	internal class HeroBuyOrUseEnergyOrExperiencePopupContext : PopupContextRefreshable<HeroBuyOrUseEnergyOrExperiencePopupContext.State>
	{
		public readonly Property<ItemKindId> PopupMode = new Property<ItemKindId>();
		public readonly IntProperty PopupModeIndex = new IntProperty();
		public readonly StringProperty Title = new StringProperty();
		public readonly IntProperty Current = new IntProperty();
		public readonly IntProperty Nominal = new IntProperty();
		public readonly StringProperty DescriptionText = new StringProperty();
		public readonly StringProperty DescriptionValue = new StringProperty();
		
		public readonly Collection ItemsContext = new Collection();

		public HeroBuyOrUseEnergyOrExperiencePopupContext()
		{
		}

		/// <summary>
		/// Index 0 is experience and 1 is energy; any other mode leaves PopupModeIndex as it was.
		/// </summary>
		protected override void Set()
		{
			PopupMode.Set(CurrentState.PopupMode);

			switch (CurrentState.PopupMode)
			{
				case ItemKindId.HeroExperience:
					PopupModeIndex.Set(0);
					break;
				case ItemKindId.HeroEnergy:
					PopupModeIndex.Set(1);
					break;
				default: break;
			}
		}

		protected override void Subscribe(UserReadContext user)
		{
			// Only the change event matching the mode is watched, so other modes get no automatic
			// refresh from here.
			switch (CurrentState.PopupMode)
			{
				case ItemKindId.HeroExperience:
					Subscriber.Enable(user.Hero.HeroExperienceChanged);
					break;

				case ItemKindId.HeroEnergy:
					Subscriber.Enable(user.Hero.HeroEnergyChanged);
					break;

				default: break;
			}
		}

		protected override void Refresh(UserReadContext user)
		{
			// The list is cleared first, so a hero level missing from the level table leaves an
			// empty list and the texts untouched.
			ItemsContext.Clear();

			HeroLevelInfo heroCurrentLevelData;
			StaticData.Current.HeroData.HeroLevelInfoByLevel.TryGetValue(user.Hero.Level, out heroCurrentLevelData);
			if (heroCurrentLevelData == null)
			{
				return;
			}

			var heroLevelingData = StaticData.Current.HeroData.HeroLevelInfoByLevel;
			var itemTypesToSort = FetchItemTypes(user, heroLevelingData, heroCurrentLevelData);
			var sortedTypes = FilterItemTypes(user, itemTypesToSort, heroCurrentLevelData.Level);
			SetItemsContext(user, sortedTypes);
		}

		private List<ItemType> FetchItemTypes(UserReadContext user, Dictionary<int, HeroLevelInfo> heroLevelingData, HeroLevelInfo heroCurrentLevelData)
		{
			switch (PopupMode.Value)
			{
				case ItemKindId.HeroExperience:
					Title.Set(Localization.Get("popups-hero_enrgExpBoost_heroExperience"));

					// Current and Nominal measure progress within the current level. With a
					// previous level total of 100, a current total of 250 and experience of 180,
					// Current is 80, Nominal is 150 and 70 points are shown as left. At maxLevel
					// (table size minus one) or above, the max-level text is shown instead.
					var maxLevel = heroLevelingData.Count - 1;
					var heroPreviousLevelData = heroLevelingData[user.Hero.Level - 1];

					Current.Set((int)user.Hero.Experience - heroPreviousLevelData.ExperiencePointsTotal);
					Nominal.Set(heroCurrentLevelData.ExperiencePointsTotal - heroPreviousLevelData.ExperiencePointsTotal);

					if (user.Hero.Level < maxLevel)
					{
						DescriptionText.Set(Localization.Get("popups-hero_enrgExpBoost_leftToLevel"));
						DescriptionValue.Set(string.Format("{0} {1}", Nominal.Value - Current.Value, Localization.Get("popups-hero_enrgExpBoost_points")));
					}
					else
					{
						DescriptionText.Set(Localizer.Instance.Localize("popups-hero_enrgExpBoost_maxLevelReached"));
						DescriptionValue.Set(string.Empty);
					}

					return StaticData.Current.ItemsData.Items.Where(item => item.KindId == ItemKindId.HeroExperience).ToList();

				case ItemKindId.HeroEnergy:
					Title.Set(Localization.Get("popups-hero_enrgExpBoost_heroEnergy"));

					// Energy shows current energy against the capacity stat, with the rounded
					// regeneration rate per hour as the description.
					Current.Set((int)user.Hero.Energy);
					Nominal.Set((int)user.EntityEffects.HeroGetCharacteristic(EntityStatKindId.HeroEnergyCapacityLimit));

					DescriptionText.Set(Localization.Get("popups-hero_enrgExpBoost_restorationSpeed"));
					DescriptionValue.Set(string.Format("{0} {1}", user.EntityEffects.HeroGetEnergyRegenerationRounded(), Localization.Get("popups-hero_heroCharacteristicsPopup_pointsPerHour")));

					return StaticData.Current.ItemsData.Items.Where(item => item.KindId == ItemKindId.HeroEnergy).ToList();

				default:
					return new List<ItemType>();
			}
		}
		private List<ItemType> FilterItemTypes(UserReadContext user, List<ItemType> itemTypesToFilter, int heroLevel)
		{
			// Energy types pass unfiltered; experience types are kept in hero kit order, not
			// static data order, and a null kit table yields no items.
			if (CurrentState.PopupMode == ItemKindId.HeroEnergy)
			{
				return itemTypesToFilter;
			}
			var filteredTypes = new List<ItemType>();
			var heroItemsKits = StaticData.Current.HeroItemsKits;
			if (heroItemsKits == null)
			{
				return filteredTypes;
			}

			for (int i = 0, l = heroItemsKits.Length; i < l; i++)
			{
				var itemKit = heroItemsKits[i];
				// The scan stops at the first kit above the hero's level whose item the user does
				// not own: at level 5 with kits from levels 1, 3, 7, 2, the level-2 kit is never
				// reached unless the level-7 item is owned.
				if (itemKit.FromLevel > heroLevel && !user.Items.HasItem(itemKit.ItemId))
				{
					break;
				}

				var itemType = itemTypesToFilter.Find(type => type.Id == itemKit.ItemId);
				if (itemType != null)
				{
					filteredTypes.Add(itemType);
				}
			}
			return filteredTypes;
		}
		private void SetItemsContext(UserReadContext user, IList<ItemType> itemTypes)
		{
			if (itemTypes == null)
			{
				return;
			}

			var list = new List<HeroBuyOrUseEnergyOrExperienceItemContext>();

			for (var i = 0; i < itemTypes.Count; ++i)
			{
				var dataContext = new HeroBuyOrUseEnergyOrExperienceItemContext();
				Action<Action> condition = null;
				switch (PopupMode.Value)
				{
					case ItemKindId.HeroExperience:
						condition = GetExperienceBoostUseCallback();
						break;
					case ItemKindId.HeroEnergy:
						// An energy item with no HeroEnergy value counts as restoring 0, so its
						// use is refused only when energy is already full.
						condition = GetEnergyBoostUseCallback(itemTypes[i].HeroEnergy ?? 0);
						break;
				}

				// Passing null callbacks makes each row use its built-in handlers, and the same
				// condition guards both use and buy-and-use.
				dataContext.Set(user, itemTypes[i].Id, null, null, condition, condition);
				list.Add(dataContext);
			}

			// Rows with the higher ItemCost come first.
			list.Sort((p1, p2) => p1.ItemCost > p2.ItemCost ? -1 : 1);
			ItemsContext.Set(list);
		}

		#region Handlers
		// OnClick actions
		public void OnCloseClick()
		{
			Close(false);
		}

		/// <summary>
		/// The experience condition runs the action at once, with no check.
		/// </summary>
		private static Action<Action> GetExperienceBoostUseCallback()
		{
			return defaultAction =>
			       {
			       	defaultAction();
			       };
		}
		
		private static Action<Action> GetEnergyBoostUseCallback(int boostEnergyRestoration)
		{
			// Energy and capacity are read fresh on each press. With energy 80, capacity 100 and a
			// boost of 30, the boost exceeds the 20 free points, so a yes/no dialog asks first and
			// only Yes runs the action. A boost of 20 runs directly, and energy at or above
			// capacity only pushes a notification.
			return defaultAction =>
			{
				bool isMaxEnergy;
				bool isEnergyOveflow;
				using (var userRead = Assets.Model.Base.AppModel.ReadUser())
				{
					var userEnergy = userRead.Hero.Energy;
					var userEnergyMaxCapacity = userRead.EntityEffects.HeroGetCharacteristic(EntityStatKindId.HeroEnergyCapacityLimit);
					isMaxEnergy = userEnergy >= userEnergyMaxCapacity;
					isEnergyOveflow = boostEnergyRestoration > userEnergyMaxCapacity - userEnergy;
				}

				if (isMaxEnergy)
				{
					Model.Base.AppModel.Notifications.Push("forms-hero_enrgExpBoost_NotificationCantUseEnergyBoost", NotificationGroupId.None);
					return;
				}

				if (isEnergyOveflow)
				{
					AppViewModel.Dialogs.OpenMessageBox(
						Localizer.Instance.Localize("forms-hero_enrgExpBoost_NotificationEnergyWillLost"), new[]
						{
							new ButtonContext.AlertButtonData
							{
								ButtonCaption = Model.Base.Common.Localization.Localizer.Instance.Localize("global-app_yes"),
								Type = DialogResult.Yes,
								ColorType = ButtonContext.ButtonColorType.Orange
							},
							new ButtonContext.AlertButtonData
							{
								ButtonCaption = Model.Base.Common.Localization.Localizer.Instance.Localize("global-app_no"),
								Type = DialogResult.No,
								ColorType = ButtonContext.ButtonColorType.Orange
							}
						}, dialogRes =>
						     {
						     	if (dialogRes == DialogResult.Yes)
						     	{
						     		defaultAction.Invoke();
						     	}
						     });
					return;
				}

				defaultAction();
			};
		}
		#endregion

		#region State
		public new class State
		{
			public ItemKindId PopupMode;
		}
		#endregion
	}
}
