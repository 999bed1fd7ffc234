/*
 * Shows a read-only view of the resident user's hero: Set fills the title (with the player name
 * taken from UserNotes), the level and the skin, and binds each of the five equipment slot
 * contexts either to the equipped item with its click handler or to a ghost placeholder of that
 * slot's item kind. A slot click first runs ProcessSlotSelection, which toggles the selection kept
 * in _currentlySelectedItemSlot and sets IsAnyItemSelected. It then runs SetupItemView, which
 * fills the detail panel only while a slot stays selected. Slot enum values and the five ItemX
 * fields are mapped to each other in both directions by reference comparison.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Model.Base;
using Assets.Model.Base.Common.Errors;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Hero.Data;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Users.Notes;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Controls;
using Assets.ViewModel.Base.Forms.Hero;

namespace Assets.ViewModel.Base.Popups.Hero
{
    public class HeroInfoOfOtherSectorPopupContext : PopupContext<HeroInfoOfOtherSectorPopupContext.State>
    {
        /// <summary>
        /// Carries no data; everything the popup shows is read from AppModel in Set.
        /// </summary>
        public class State
        {
        }

        public readonly StringProperty TitleText = new StringProperty();
        public readonly StringProperty HeroLevelText = new StringProperty();
        public readonly HeroItemContext ItemHelmet = new HeroItemContext();
        public readonly HeroItemContext ItemArmor = new HeroItemContext();
        public readonly HeroItemContext ItemWeapon = new HeroItemContext();
        public readonly HeroItemContext ItemBag = new HeroItemContext();
        public readonly HeroItemContext ItemGloves = new HeroItemContext();
        public readonly BoolProperty IsAnyItemSelected = new BoolProperty();
        public readonly StringProperty HeroSkinUrl = new StringProperty();
        public readonly StringProperty SelectedItemName = new StringProperty();
        public readonly StringProperty SelectedItemTypeText = new StringProperty();
        public readonly StringProperty SelectedItemTypeValue = new StringProperty();
        public readonly StringProperty SelectedItemQualityText = new StringProperty();
        public readonly StringProperty SelectedItemQualityValue = new StringProperty();
        public readonly IntProperty SelectedItemQualityGrade = new IntProperty();
        public readonly StringProperty SelectedItemRequiredLevel = new StringProperty();
        public readonly BoolProperty SelectedItemIsWideIcon = new BoolProperty();
        public readonly HeroItemContext SelectedItem = new HeroItemContext();
        public readonly Collection<HeroEffectItemContext> SelectedItemBonuses = new Collection<HeroEffectItemContext>();

        public HeroInfoOfOtherSectorPopupContext()
        {
            // Needed because the enum's zero value is Helmet, not None. Without it, the first
            // helmet click would find the helmet already "selected", toggle it off and show
            // nothing.
            _currentlySelectedItemSlot = HeroInfoOfOtherSectorSlot.None;
        }

        protected override void Set()
        {
            // The same user id keys the note that supplies the player name in the title.
            UserReadContext user = AppModel.ResidentUserContext;
            UserNote note = AppModel.UserNotes[user.Id];
            TitleText.Set(Localizer.Instance.Localize("popups-heroInfoOfOtherSector-heroOfPlayer", note.UserName));
            HeroLevelText.Set(Localizer.Instance.Localize("forms-hero_level", user.Hero.Level));
            InitItemSlot(user, ItemHelmet, HeroInfoOfOtherSectorSlot.Helmet, OnHelmetSlotClick);
            InitItemSlot(user, ItemArmor, HeroInfoOfOtherSectorSlot.Armor, OnArmorSlotClick);
            InitItemSlot(user, ItemWeapon, HeroInfoOfOtherSectorSlot.Weapon, OnWeaponSlotClick);
            InitItemSlot(user, ItemBag, HeroInfoOfOtherSectorSlot.Bag, OnBagSlotClick);
            InitItemSlot(user, ItemGloves, HeroInfoOfOtherSectorSlot.Gloves, OnGlovesSlotClick);
            HeroSkinType skin = user.Hero.GetHeroSkinType();
            // With no skin type, HeroSkinUrl keeps whatever value it already had.
            if (skin != null)
                HeroSkinUrl.Set(skin.Url);
        }

        /// <summary>
        /// Every slot handler runs the same two steps in this order, because SetupItemView reads
        /// the IsAnyItemSelected value that ProcessSlotSelection has just set.
        /// </summary>
        private void OnHelmetSlotClick(long id)
        {
            ProcessSlotSelection(ItemHelmet);
            SetupItemView(id, ItemHelmet);
        }

        private void OnArmorSlotClick(long id)
        {
            ProcessSlotSelection(ItemArmor);
            SetupItemView(id, ItemArmor);
        }

        private void OnWeaponSlotClick(long id)
        {
            ProcessSlotSelection(ItemWeapon);
            SetupItemView(id, ItemWeapon);
        }

        private void OnBagSlotClick(long id)
        {
            ProcessSlotSelection(ItemBag);
            SetupItemView(id, ItemBag);
        }

        private void OnGlovesSlotClick(long id)
        {
            ProcessSlotSelection(ItemGloves);
            SetupItemView(id, ItemGloves);
        }

        private void OnCloseClick()
        {
            Close(false);
        }

        /// <summary>
        /// Binds one slot context. The slot enum is cast to its int slot index for GetItemBySlot.
        /// With no equipment, no slots, or nothing in that slot, it shows a ghost of the slot's
        /// item kind and attaches no click action. SetupItemView also calls this with a null action
        /// to fill SelectedItem.
        /// </summary>
        private void InitItemSlot(UserReadContext user, HeroItemContext itemContext,
            HeroInfoOfOtherSectorSlot slotId, Action<long> onSlotClickAction)
        {
            HeroItemObject item = null;
            if (user.Hero.Equipment != null && user.Hero.Equipment.EquipmentSlots.AotAny())
                item = user.Hero.Equipment.GetItemBySlot((int) slotId);
            if (item == null)
            {
                itemContext.SetGhost(GetSupportedHeroItemKindIdBySlot(slotId), null);
                return;
            }
            itemContext.Set(item.Id, onSlotClickAction, user);
        }

        /// <summary>
        /// Gives the item kind used for a slot's ghost placeholder; None, or any value not listed,
        /// throws ClientLogicException.
        /// </summary>
        private HeroItemKindId GetSupportedHeroItemKindIdBySlot(HeroInfoOfOtherSectorSlot infoOfSlot)
        {
            switch (infoOfSlot)
            {
                case HeroInfoOfOtherSectorSlot.Armor:
                    return HeroItemKindId.Armor;
                case HeroInfoOfOtherSectorSlot.Bag:
                    return HeroItemKindId.Bag;
                case HeroInfoOfOtherSectorSlot.Gloves:
                    return HeroItemKindId.Gloves;
                case HeroInfoOfOtherSectorSlot.Helmet:
                    return HeroItemKindId.Helmet;
                case HeroInfoOfOtherSectorSlot.Weapon:
                    return HeroItemKindId.Weapon;
            }
            throw new ClientLogicException("Such slot is unavailable");
        }

        /// <summary>
        /// Toggles selection. With Helmet selected, a helmet click deselects it, sets
        /// IsAnyItemSelected false and resets to None. An armor click instead deselects the helmet,
        /// sets IsAnyItemSelected true and selects armor.
        /// </summary>
        private void ProcessSlotSelection(HeroItemContext selectedItemContext)
        {
            HeroInfoOfOtherSectorSlot heroInfoOfOtherSectorSlot = HeroItemContextToSlot(selectedItemContext);
            // The previous slot is deselected in both cases, before the comparison, which is what
            // lets a second click on the same slot clear it.
            if (_currentlySelectedItemSlot != HeroInfoOfOtherSectorSlot.None)
                SlotToHeroItemContext(_currentlySelectedItemSlot).Deselect();
            IsAnyItemSelected.Set(heroInfoOfOtherSectorSlot != _currentlySelectedItemSlot);
            if (heroInfoOfOtherSectorSlot == _currentlySelectedItemSlot)
            {
                _currentlySelectedItemSlot = HeroInfoOfOtherSectorSlot.None;
                return;
            }
            selectedItemContext.Select();
            _currentlySelectedItemSlot = heroInfoOfOtherSectorSlot;
        }

        /// <summary>
        /// Copies the clicked slot's display values into the detail panel, then rebuilds the bonus
        /// list. When the click only cleared the selection, it returns at once and leaves the
        /// panel's old values in place.
        /// </summary>
        private void SetupItemView(long itemId, HeroItemContext selectedItemContext)
        {
            if (!IsAnyItemSelected)
                return;
            SelectedItemName.Set(selectedItemContext.Name.Value);
            SelectedItemTypeText.Set(string.Format("{0}",
                Localizer.Instance.Localize("forms-hero_heroItemType")));
            SelectedItemTypeValue.Set(selectedItemContext.KindName.Value);
            SelectedItemQualityText.Set(string.Format("{0}",
                Localizer.Instance.Localize("forms-hero_heroItemQuality")));
            SelectedItemQualityValue.Set(selectedItemContext.GradeName.Value);
            SelectedItemQualityGrade.Set(selectedItemContext.Grade.Value);
            SelectedItemRequiredLevel.Set((string) selectedItemContext.HeroMinLevel);
            // Only the weapon slot uses the wide icon layout.
            SelectedItemIsWideIcon.Set(selectedItemContext == ItemWeapon);
            // SelectedItem is refilled from the equipment by slot, with no click action, rather
            // than copied from the clicked context.
            InitItemSlot(AppModel.ResidentUserContext, SelectedItem, HeroItemContextToSlot(selectedItemContext), null);
            // The bonuses come from the item's static type: the Effects of the GradeInfos entry
            // indexed by its current grade. For example, a grade cast to 2 reads GradeInfos[2].
            // Each effect is wrapped in a new HeroEffectItemContext, and the whole list replaces
            // the previous one in a single Set.
            HeroItemObject item = AppModel.ResidentUserContext.Hero.Equipment.GetItemByObjectId(itemId);
            var effects = item.Type.GradeInfos[(int) item.CurrentGrade].Effects;
            var list = new List<HeroEffectItemContext>(effects.Count);
            for (int i = 0; i < effects.Count; i++)
            {
                var bonus = new HeroEffectItemContext();
                bonus.Set(AppModel.ResidentUserContext, effects[i], true);
                list.Add(bonus);
            }
            SelectedItemBonuses.Set(list);
        }

        /// <summary>
        /// Matches by reference against the five slot fields; any other context, such as
        /// SelectedItem, maps to None.
        /// </summary>
        private HeroInfoOfOtherSectorSlot HeroItemContextToSlot(HeroItemContext heroItemContext)
        {
            if (heroItemContext == ItemHelmet)
                return HeroInfoOfOtherSectorSlot.Helmet;
            if (heroItemContext == ItemArmor)
                return HeroInfoOfOtherSectorSlot.Armor;
            if (heroItemContext == ItemWeapon)
                return HeroInfoOfOtherSectorSlot.Weapon;
            if (heroItemContext == ItemBag)
                return HeroInfoOfOtherSectorSlot.Bag;
            if (heroItemContext == ItemGloves)
                return HeroInfoOfOtherSectorSlot.Gloves;
            return HeroInfoOfOtherSectorSlot.None;
        }

        /// <summary>
        /// Inverse of HeroItemContextToSlot; None gives null, which is why ProcessSlotSelection
        /// checks for None before calling Deselect.
        /// </summary>
        private HeroItemContext SlotToHeroItemContext(HeroInfoOfOtherSectorSlot slot)
        {
            if (slot == HeroInfoOfOtherSectorSlot.Helmet)
                return ItemHelmet;
            if (slot == HeroInfoOfOtherSectorSlot.Armor)
                return ItemArmor;
            if (slot == HeroInfoOfOtherSectorSlot.Weapon)
                return ItemWeapon;
            if (slot == HeroInfoOfOtherSectorSlot.Bag)
                return ItemBag;
            if (slot == HeroInfoOfOtherSectorSlot.Gloves)
                return ItemGloves;
            return null;
        }

        private HeroInfoOfOtherSectorSlot _currentlySelectedItemSlot;

        /// <summary>
        /// The values are the slot indices passed to GetItemBySlot. Helmet takes 0 implicitly after
        /// None = -1, so declaration order differs from numeric order: Helmet 0, Bag 1, Armor 2,
        /// Gloves 3, Weapon 6.
        /// </summary>
        private enum HeroInfoOfOtherSectorSlot
        {
            None = -1,
            Helmet,
            Armor = 2,
            Weapon = 6,
            Bag = 1,
            Gloves = 3
        }
    }
}
