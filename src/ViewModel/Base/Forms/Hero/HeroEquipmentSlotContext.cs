/*
 * Shows one hero equipment slot chosen by HeroSlot. The slot shows either the equipped item's
 * image, grade and durability, or an empty-slot template picked by the slot's supported item kind.
 * Set stores the slot and click callback and marks the context dirty, so the next refresh reads
 * that slot. Equipment and status events trigger later refreshes.
 */
using System;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Hero.Data;
using Assets.Model.Base.Gameplay.Static;

namespace Assets.ViewModel.Base.Forms.Hero
{
	public class HeroEquipmentSlotContext : RefreshableContext
	{
		public readonly BoolProperty IsHidden = new BoolProperty();

		public readonly IntProperty SlotState = new IntProperty();
		public readonly StringProperty ItemUrl = new StringProperty();
		public readonly StringProperty TemplateUrl = new StringProperty();

		public readonly IntProperty Grade = new IntProperty();
		public readonly IntProperty Durability = new IntProperty();
		public readonly IntProperty MaxDurability = new IntProperty();
		public readonly BoolProperty IsBroken = new BoolProperty();

		public readonly BoolProperty HeroLevelIsTooLow = new BoolProperty();

		public readonly BoolProperty Inactive = new BoolProperty();

		private Action<HeroSlot> _onClickCallback;

		public HeroSlot Slot { get; private set; }

		public HeroEquipmentSlotContext()
		{
		}

		protected override void Subscribe(UserReadContext user)
		{
			Subscriber.Enable(user.Hero.EquipmentChanged);
			Subscriber.Enable(user.Hero.StatusChanged);
		}

		public HeroEquipmentSlotContext Set(HeroSlot slotId, Action<HeroSlot> callback)
		{
			Slot = slotId;
			_onClickCallback = callback;

			MarkAsDirty();

			return this;
		}

		protected override void Refresh(UserReadContext user)
		{
			var slots = user.Hero.Equipment.EquipmentSlots;
			// The enum value is used as the index into the equipment slot list; if the list is
			// shorter, the refresh stops and earlier values stay.
			var slotIndex = (int)Slot;
			if (slots.Count <= slotIndex)
				return;

			var item = slots[slotIndex].Item;
			if (item == null)
			{
				SetEmpty(slots[slotIndex]);
				return;
			}

			IsHidden.Set(false);
			SlotState.Set(HeroItemContext.HeroItemSlotState.Full);
			ItemUrl.Set(item.Type.GetImageUrlByGrade(item.CurrentGrade));
			Grade.Set((int) item.CurrentGrade);
			Durability.Set(item.Durability);
			MaxDurability.Set(item.MaxDurability);
			IsBroken.Set(Durability.Value <= 0);
			// E.g. required level 10 with hero level 8 sets this flag; hero level 10 does not.
			HeroLevelIsTooLow.Set(item.Type.RequiredHeroLevel > user.Hero.Level);

			// A dead hero's item stays shown but is marked inactive.
			Inactive.Set(user.Hero.State == HeroState.Dead);
		}

		private void SetEmpty(HeroEquipmentSlot slot)
		{
			// An empty slot is hidden only when the slot itself is inactive; its durabilities and
			// flags are reset to neutral values.
			IsHidden.Set(!slot.IsActive);

			SlotState.Set(HeroItemContext.HeroItemSlotState.EmptySlot);
			TemplateUrl.Set(StaticData.Current.HeroData.HeroItemKindGraphicsById[slot.SupportedItemKind].Url);
			Durability.Set(0);
			MaxDurability.Set(0);
			IsBroken.Set(false);

			HeroLevelIsTooLow.Set(false);

			Inactive.Set(false);
		}

		public void OnSlotClick()
		{
			if (_onClickCallback != null)
				_onClickCallback.Invoke(Slot);
		}
	}
}
