/*
 * Represents one hero item tile, identified by an item id that may instead hold a sentinel for an
 * empty tile or for a ghost tile showing a kind template. Set overloads store the id and one of
 * two click callbacks, then mark the context for refresh. RefreshHeroItem finds the item among the
 * hero's items or active equipment slots and copies its display data. A tile built from a resident
 * user is filled once and ignores later events. Repair leads to a notification or the repair
 * popup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Model.Base;
using Assets.Model.Base.Common.Localization;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Common.Misc;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Hero.Data;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Static.Data;
using Assets.Model.Base.Gameplay.Users.Data;
using Assets.ViewModel.Base.Popups;

namespace Assets.ViewModel.Base.Forms.Hero
{
	public class HeroItemContext : RefreshableContext, ISelectable
	{
		public enum HeroItemSlotState
		{
			Empty,
			GhostSlot,
			EmptySlot,
			Full,
			Selected
		}

		/// <summary>
		/// Sentinel ids stored in Id: Ghost marks a kind placeholder and Empty a blank tile; both
		/// skip item lookup and selection.
		/// </summary>
		private const int Ghost = -2;
		private const int Empty = -1;

		private Action<long> _onClickCallback;
		private Action<HeroItemContext> _onClickContextCallback;
		/// <summary>
		/// True when the tile was filled from a user passed to Set; Subscribe and Refresh then do
		/// nothing, so the tile keeps that snapshot.
		/// </summary>
		private bool _isResidentUserHero;

		public readonly IntProperty SlotState = new IntProperty();
		public readonly StringProperty ItemUrl = new StringProperty();
		public readonly StringProperty TemplateUrl = new StringProperty();

		public readonly IntProperty Grade = new IntProperty();
		public readonly IntProperty Durability = new IntProperty();
		public readonly IntProperty MaxDurability = new IntProperty();
		public readonly BoolProperty IsBroken = new BoolProperty();

		public readonly StringProperty Name = new StringProperty();
		public readonly StringProperty HeroMinLevel = new StringProperty();
		public readonly StringProperty GradeName = new StringProperty();
		public readonly StringProperty KindName = new StringProperty();

		public readonly BoolProperty HeroLevelIsTooLow = new BoolProperty();

		public long Id { get; private set; }

		public bool IsSelected
		{
			get { return SlotState.Value == (int)HeroItemSlotState.Selected; }
		}

		public HeroItemContext()
		{
			Id = Empty;
		}

		protected override void Subscribe(UserReadContext user)
		{
			if (_isResidentUserHero) return;
			Subscriber.Enable(user.Hero.EquipmentChanged);
			Subscriber.Enable(user.Hero.InventoryChanged);
		}

		public void Set(long itemId, Action<long> callback = null, UserReadContext residentUser = null)
		{
			Id = itemId;
			// Clearing both callbacks first leaves only the one passed now active, so switching
			// overloads never keeps an old handler.
			ClearCallbacks();
			_onClickCallback = callback;
			_isResidentUserHero = false;
			if (residentUser != null)
			{
				_isResidentUserHero = true;
				// Filled immediately from the given user, because Refresh will skip this tile
				// later.
				RefreshHeroItem(residentUser);
				
			}
			MarkAsDirtyAndResubscribe();
		}

		public void Set(long itemId, Action<HeroItemContext> callback)
		{
			Id = itemId;
			ClearCallbacks();
			_onClickContextCallback = callback;
			_isResidentUserHero = false;
			MarkAsDirtyAndResubscribe();
		}

		public void SetEmpty(Action<long> callback = null)
		{
			Set(Empty, callback);
		}

		private void ClearCallbacks()
		{
			_onClickCallback = null;
			_onClickContextCallback = null;
		}

		public void SetGhost(HeroItemKindId kind, Action<long> callback = null)
		{
			// The template is set before Set(Ghost) because RefreshHeroItem only changes SlotState
			// for a ghost.
			StaticHeroData.HeroItemKindGraphicsInfo item = StaticData.Current.HeroData.HeroItemKindGraphicsById[kind];
			if (item != null)
			{
				TemplateUrl.Set(item.Url);
			}

			Set(Ghost, callback);
		}

		protected override void Refresh(UserReadContext user)
		{
			if (_isResidentUserHero) return;
			RefreshHeroItem(user);
			
		}

		private void RefreshHeroItem(UserReadContext user)
		{
			if (Id == Empty)
			{
				SlotState.Set((int)HeroItemSlotState.Empty);
				return;
			}
			else if (Id == Ghost)
			{
				SlotState.Set((int)HeroItemSlotState.GhostSlot);
				return;
			}

			var itemById = HeroItemOrDefaultById(user.Hero.HeroItems);
			var itemInSlot = HeroItemOrDefaultByIdInSlot(user.Hero.Equipment.EquipmentSlots);
			// The id is looked up in the hero's item list first, then in active equipment slots;
			// if neither has it, all properties keep their previous values.
			var item = itemById ?? itemInSlot;

            if (item != null)
			{
				// A refresh keeps a selected tile selected instead of resetting it to Full.
				if (SlotState.Value != (int)HeroItemSlotState.Selected)
					SlotState.Set((int)HeroItemSlotState.Full);

				Grade.Set((int)item.CurrentGrade);

				ItemUrl.Set(item.Type.GetImageUrlByGrade(item.CurrentGrade));
				Durability.Set(item.Durability);
				MaxDurability.Set(item.MaxDurability);
				IsBroken.Set(Durability.Value <= 0);

				Name.Set(item.Type.Name);
				GradeName.Set(Localizer.Instance.Localize(
					string.Format("forms-hero_gradeName_{0}", (int)item.CurrentGrade)));
				KindName.Set(StaticData.Current.HeroData.HeroItemKindGraphicsById[item.Type.KindId].Name);

				HeroMinLevel.Set(Localizer.Instance.Localize("forms-hero_heroItemMinHeroLevel",
				                                             item.Type.RequiredHeroLevel));

				HeroLevelIsTooLow.Set(item.Type.RequiredHeroLevel > user.Hero.Level);
			}
		}

		private HeroItemObject HeroItemOrDefaultById(IEnumerable<HeroItemObject> coll)
		{
			if (coll == null)
			{
				return null;
			}
			return coll.FirstOrDefault(i => i.Id == Id);
        }

        private HeroItemObject HeroItemOrDefaultByIdInSlot(IEnumerable<HeroEquipmentSlot> slots)
        {
			// Only active slots that hold an item are searched.
			var slot = slots.FirstOrDefault(s => s.IsActive && s.Item != null && s.Item.Id == Id);
			return slot != null ? slot.Item : null;
		}

		public void OnSlotClick()
		{
			if (_onClickCallback != null)
			{
				_onClickCallback.Invoke(Id);
			}

			if (_onClickContextCallback != null)
			{
				_onClickContextCallback.Invoke(this);
			}
		}

		public void Select()
		{
			// Sentinel tiles cannot be selected or deselected, so their state stays Empty or
			// GhostSlot.
			if (Id != Ghost && Id != Empty)
				SlotState.Set((int)HeroItemSlotState.Selected);
		}

		public void Deselect()
		{
			if (Id != Ghost && Id != Empty)
				SlotState.Set((int)HeroItemSlotState.Full);
		}

		public void Repair()
		{
			if (Id == Empty)
				return;

			using (var user = AppModel.ReadUser())
			{
				// The sector check applies only to items currently equipped; other items skip it.
				var hasItemInEquipment = user.Hero.Equipment.EquipmentSlots.Exists(slot => slot.Item != null && slot.Item.Id == Id);
				if (hasItemInEquipment)
					if (user.Hero.ShowNotificationIfHeroOutOfSector())
						return;
			}

			// Uses the values from the last refresh; e.g. 50 of 50 shows the full-durability
			// notification instead of opening the popup.
			if (Durability.Value >= MaxDurability.Value)
			{
				AppModel.Notifications.PushLocalizedNotification(Localizer.Instance.Localize("notification-repairing_durabilityIsFull"), NotificationGroupId.None);
				return;
			}

			AppViewModel.Popups.Open(PopupType.HeroItemRepairPopup, new HeroItemRepairPopupContext.State { ItemId = Id });
		}


	}
}
