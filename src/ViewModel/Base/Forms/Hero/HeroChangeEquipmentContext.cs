/*
 * Lets the player change the item in one hero equipment slot. Refresh reads the slot from the
 * state, shows its equipped item in CurrentItemInfo, lists inventory items of the slot's kind
 * sorted by SortingId descending, selects the remembered item again and pads the list with ghosts
 * up to six cells. Selection goes through a SelectionHolder that exists only between enable and
 * disable, and it is mirrored in SelectedItemInfo. Equip and remove send ChangeEquipmentItemCmd
 * after checks; a successful equip then goes back or opens the hero form, depending on the state.
 * Inventory and equipment change events re-run Refresh.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Model.Base;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Hero.Commands;
using Assets.Model.Base.Gameplay.Hero.Data;
using Assets.Model.Base.Gameplay.Users.Data;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Common.Misc;
using Assets.ViewModel.Base.Common.Navigation;

namespace Assets.ViewModel.Base.Forms.Hero
{
    public class HeroChangeEquipmentContext : FormContext<HeroChangeEquipmentContext.State>
    {
        public class State
        {
            public HeroSlot Slot;
            public long? ItemIdToSelect;
            /// <summary>
            /// Picks what happens after a successful equip.
            /// </summary>
            public EquipTransitionEnum PostEquipTransition;
        }

        public enum EquipTransitionEnum
        {
            BackButtonCall,
            HeroFormCall
        }

        /// <summary>
        /// Minimum number of visible cells; a shorter list is padded with ghost items.
        /// </summary>
        private const int DefaultSlotsCount = 6;

        private SelectionHolder<HeroItemContext> _selectionHolder;

        public readonly Collection<HeroItemContext> InventoryItems = new Collection<HeroItemContext>();
        public readonly EquipmentInfoContext CurrentItemInfo = new EquipmentInfoContext();
        public readonly EquipmentInfoContext SelectedItemInfo = new EquipmentInfoContext();

        public readonly IntProperty KindId = new IntProperty();

        public readonly HeroStatusContext HeroStatus =
            new HeroStatusContext(HeroStatusContext.HeroStatusLocation.Forms);

        protected override void OnEnabled()
        {
            // Created on each enable and disposed in OnDisabled, so Refresh and selection changes
            // depend on the form being enabled.
            _selectionHolder = new SelectionHolder<HeroItemContext>(true);
        }

        protected override void OnDisabled()
        {
            CurrentItemInfo.ClearData();
            SelectedItemInfo.ClearData();
            _selectionHolder.Dispose();
        }

        protected override void Initialize(UserReadContext user)
        {
            TitleText.SetLocalizedValue("forms-hero_changeEquipment_title");
            CanGoBack.Set(true);
        }

        protected override void Refresh(UserReadContext user)
        {
            if (CurrentState == null)
                return;
            // The slot enum value is used directly as the index into EquipmentSlots.
            var equipmentSlot = user.Hero.Equipment.EquipmentSlots[(int)CurrentState.Slot];
            if (equipmentSlot != null)
            {
                // If the slot is null, KindId keeps its last value, and the filter below uses it.
                KindId.Set((int)equipmentSlot.SupportedItemKind);
                if (equipmentSlot.Item != null)
                {
                    var state = new EquipmentInfoContext.State
                    {
                        ItemId = equipmentSlot.Item.Id,
                        ItemGrade = (int)equipmentSlot.Item.CurrentGrade,
                        IsWeapon = (equipmentSlot.SupportedItemKind == HeroItemKindId.Weapon),
                        ItemTypeId = equipmentSlot.Item.TypeId
                    };
                    // Passing false stops a refresh showing the same item from toggling it off.
                    CurrentItemInfo.SetData(state, false);
                }
                else
                {
                    CurrentItemInfo.ClearData();
                }
            }

            InventoryItems.Clear();

            // The selection is reset before new contexts are built so it never points at a
            // discarded one.
            ClearInventorySelection();
            var items = user.Hero.HeroItems
                .Where(i => (int) i.Type.KindId == KindId)
                .OrderByDescending(i => i.SortingId)
                .ToList();

            var itemContexts = new List<HeroItemContext>();
            foreach (var i in items)
            {
                var ic = new HeroItemContext();
                ic.Set(i.Id, ChangeInventorySelection);
                itemContexts.Add(ic);
                // Triggers the item's click handler so the remembered item is selected again after
                // every rebuild.
                if (CurrentState.ItemIdToSelect.HasValue && CurrentState.ItemIdToSelect == i.Id)
                    ic.OnSlotClick();
            }
            InventoryItems.Set(itemContexts);
            FillGhosts();
        }

        protected override void Subscribe(UserReadContext user)
        {
            Subscriber.Enable(user.Hero.InventoryChanged);
            Subscriber.Enable(user.Hero.EquipmentChanged);
        }

        private void ClearInventorySelection()
        {
            _selectionHolder.ResetSelection();
            SelectedItemInfo.ClearData();
        }

        public void OnRemoveClick()
        {
            using (var user = AppModel.ReadUser())
            {
                // When the hero is outside the sector the helper shows a notification and the
                // action stops.
                if (user.Hero.ShowNotificationIfHeroOutOfSector())
                    return;
            }

            // Nothing equipped means nothing to remove.
            if (!CurrentItemInfo.HasSelectedItem)
                return;

            // A null item id asks for the slot to be emptied.
            new ChangeEquipmentItemCmd((int)CurrentState.Slot, null)
                .Execute();
        }

        public void OnEquipClick()
        {
            using (var user = AppModel.ReadUser())
            {
                if (user.Hero.ShowNotificationIfHeroOutOfSector())
                    return;
            }

            if (!SelectedItemInfo.HasSelectedItem)
                return;
            // Level and durability are checked only when the item is found; if it is not found the
            // command is still sent.
            using (var user = AppModel.ReadUser())
            {
                var heroItem = user.Hero.HeroItems.FirstOrDefault(i => i.Id == SelectedItemInfo.SelectedItem.Id);
                if (heroItem != null)
                {
                    // Example: a level 4 hero and an item requiring level 5 gives a notification
                    // and no command.
                    if (user.Hero.Level < heroItem.Type.RequiredHeroLevel)
                    {
                        AppModel.Notifications.PushLocalizedNotification(Localizer.Instance.Localize("notification-heroLevelIsTooLow"), NotificationGroupId.None);
                        return;
                    }
                    if (heroItem.Durability <= 0)
                    {
                        AppModel.Notifications.PushLocalizedNotification(Localizer.Instance.Localize("notification-heroCantWearDamagedEquipment"), NotificationGroupId.None);
                        return;
                    }
                }
            }

            new ChangeEquipmentItemCmd((int)CurrentState.Slot, SelectedItemInfo.SelectedItem.Id)
            .IfOk(obj =>
            {
                ProcessPostEquipTransition();
            })
            .Execute();   
        }

        /// <summary>
        /// Runs only from the equip command's Ok callback.
        /// </summary>
        private void ProcessPostEquipTransition()
        {
            switch (CurrentState.PostEquipTransition)
            {
                case EquipTransitionEnum.BackButtonCall:
                    OnBackClick();
                    break;
                case EquipTransitionEnum.HeroFormCall:
                    AppViewModel.Forms.Open(FormType.HeroForm, new HeroContext.State { TabToOpen = HeroContext.Tab.MyHero });
                    break;
            }
        }

        public void OnStockClick()
        {
            // Opens the recipes form filtered to this slot's item kind.
            AppViewModel.Forms.Open(FormType.RecipesForm, new RecipesFormContext.State { KindId = (HeroItemKindId)KindId.Value });
        }

        private void ChangeInventorySelection(HeroItemContext itemContext)
        {
            _selectionHolder.ToggleSelection(itemContext);
            // Stored in the state so the next Refresh selects this item again.
            CurrentState.ItemIdToSelect = itemContext.Id;
            using (var user = AppModel.ReadUserOrUseCurrent())
                SelectedItemInfo.SetData(user, itemContext.Id, KindId == (int)HeroItemKindId.Weapon);
        }

        private void FillGhosts()
        {
            // Example: with 2 real items, 4 ghosts of the slot's kind are added.
            while (InventoryItems.Count < DefaultSlotsCount)
            {
                var ghost = new HeroItemContext();
                ghost.SetGhost((HeroItemKindId)KindId.Value);
                InventoryItems.Add(ghost);
            }
        }
    }
}
