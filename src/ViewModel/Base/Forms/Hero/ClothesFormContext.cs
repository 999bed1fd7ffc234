/*
 * Drives the hero equipment inventory form, with one tab for weapons and one for every other item
 * kind. Enabling the form applies the requested tab and creates the selection holder, which
 * OnItemClick and ResetSelection use until disabling disposes it. Inventory changes and refreshes
 * rebuild only the visible tab. Clicking an item shows its details in InfoContext and remembers
 * its id in State, so later rebuilds select it again. The dressing-room action opens the equipment
 * change form on the matching hero slot.
 */
using System;
using System.Linq;
using Assets.Model.Base;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Hero;
using Assets.Model.Base.Gameplay.Hero.Data;
using Assets.Model.Base.Gameplay.Static;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Common.Misc;

namespace Assets.ViewModel.Base.Forms.Hero
{
	public class ClothesFormContext : FormContext<ClothesFormContext.State>
	{
		public readonly Collection<HeroItemContext> WeaponItems = new Collection<HeroItemContext>();
		public readonly Collection<HeroItemContext> ClothItems = new Collection<HeroItemContext>();
		public readonly EquipmentInfoContext InfoContext = new EquipmentInfoContext();
		public readonly IntProperty TabIndex = new IntProperty((int)EquipmentTabs.Weapon);
		public readonly IntProperty HeroLevel = new IntProperty();

		private SelectionHolder<HeroItemContext> _selectionHolder;

		protected override void Initialize(UserReadContext user)
		{
			CheckEmptyState();

			TitleText.SetLocalizedValue("forms-forgeForm_storeType_equipmentCaption");
			CanGoBack.Set(true);
		}

		protected override void OnEnabled()
		{
			// The tab from State is applied before TabChanged is attached, so this initial value
			// does not go through that handler.
			TabIndex.Set((int) CurrentState.TabToOpen);
			TabIndex.OnChange += TabChanged;
			_selectionHolder = new SelectionHolder<HeroItemContext>(true);
		}

		protected override void OnDisabled()
		{
			_selectionHolder.Dispose();
			TabIndex.OnChange -= TabChanged;
		}

		protected override void Subscribe(UserReadContext user)
		{
			Subscriber.Enable(user.Hero.InventoryChanged);
		}

		protected override void Refresh(UserReadContext user)
		{
			ResetSelection();
			FillSelectedTab(user);
			HeroLevel.Set(user.Hero.Level);
		}

		public void OnItemClick(HeroItemContext itemContext)
		{
			_selectionHolder.ToggleSelection(itemContext);

			// Stored so that the next FillSelectedTab, after a refresh or a tab switch, re-selects
			// this item if it appears in that tab.
			CurrentState.ItemIdToSelect = itemContext.Id;
			using (UserReadContext user = AppModel.ReadUserOrUseCurrent())
				InfoContext.SetData(user, itemContext.Id, TabIndex.Value == (int) EquipmentTabs.Weapon, true);
		}

		public void OnGoToDressingRoomClick()
		{
			if (InfoContext.HasSelectedItem == false)
				return;

			HeroItemObject item;
			using (UserReadContext rc = AppModel.ReadUserOrUseCurrent())
				item = rc.Hero.HeroItems?.FirstOrDefault(i => i.Id == InfoContext.SelectedItem.Id);

			if(item == null)
				return;
			
			AppViewModel.Forms.Open(FormType.HeroChangeEquipmentForm, new HeroChangeEquipmentContext.State
			{
				Slot = GetHeroSlotForItem(item),
				ItemIdToSelect = item.Id,
				PostEquipTransition = HeroChangeEquipmentContext.EquipTransitionEnum.HeroFormCall
			});
		}

		private static HeroSlot GetHeroSlotForItem(HeroItemObject item)
		{
			// Kinds without a case keep the Weapon default: Gloves maps to HeroSlot.Gloves, and
			// any unlisted kind maps to HeroSlot.Weapon.
			HeroSlot result = HeroSlot.Weapon;
			switch (item.Type.KindId)
			{
				case HeroItemKindId.Helmet:
					result = HeroSlot.Helmet;
					break;
				case HeroItemKindId.Armor:
					result = HeroSlot.Armor;
					break;
				case HeroItemKindId.Gloves:
					result = HeroSlot.Gloves;
					break;
				case HeroItemKindId.Bag:
					result = HeroSlot.Bag;
					break;
				case HeroItemKindId.Ammunition:
					result = HeroSlot.Ammo;
					break;
				case HeroItemKindId.Weapon:
					result = HeroSlot.Weapon;
					break;
			}

			return result;
		}

		private void TabChanged()
		{
			// Only the newly selected tab's collection is rebuilt; the other tab's rows stay as
			// they were last filled.
			InfoContext.ClearData();
			using (UserReadContext user = AppModel.ReadUserOrUseCurrent())
				FillSelectedTab(user);
		}

		private void FillSelectedTab(UserReadContext user)
		{
			bool isWeaponKind = TabIndex.Value == (int) EquipmentTabs.Weapon;
			var itemsCollection = isWeaponKind ? WeaponItems : ClothItems;

			int inventoryLimit = isWeaponKind
				? StaticData.Current.HeroData.WeaponsInventoryLimit
				: StaticData.Current.HeroData.ItemsInventoryLimit;

			itemsCollection.Set(null);

			var heroItems = user.Hero.HeroItems
				.Where(i => i.Type.KindId == HeroItemKindId.Weapon == isWeaponKind)
				.OrderByDescending(i => i.SortingId);

			foreach (HeroItemObject heroItem in heroItems)
			{
				var itemContext = new HeroItemContext();
				itemsCollection.Add(itemContext);

				// Each context is added before being filled. An item matching ItemIdToSelect is
				// clicked at once, which re-selects it and loads its details.
				itemContext.Set(heroItem.Id, OnItemClick);

				if (!CurrentState.ItemIdToSelect.HasValue)
					continue;

				if (heroItem.Id != CurrentState.ItemIdToSelect.Value)
					continue;

				OnItemClick(itemContext);
			}

			// Pads with empty slots up to the inventory limit. With a limit of 20 and 7 items, 13
			// empty contexts follow; more items than the limit adds none and removes none.
			while (itemsCollection.Count < inventoryLimit)
			{
				var itemContext = new HeroItemContext();

				itemsCollection.Add(itemContext);
				itemContext.SetEmpty();
			}
		}

		public void ResetSelection()
		{
			_selectionHolder.ToggleSelection(null);
			InfoContext.ClearData();
		}

		public class State
		{
			public EquipmentTabs TabToOpen;
			public long? ItemIdToSelect;
		}

		public enum EquipmentTabs
		{
			Weapon,
			Clothes
		}
	}
}
