/*
 * Backs the player's hero tab with bindable values for level, experience, energy, stats, skin,
 * seven equipment slots and equipment effect lists, plus the handlers for its buttons. Initialize
 * binds each slot context to its HeroSlot, Subscribe enables the hero change events on the base
 * Subscriber, and Refresh rebuilds every displayed value from one user read context. Repairing
 * runs in steps: OnRepairAllClick works out the price and the silver shortfall and stores the
 * shortfall in a field. It then opens a confirmation box, and RepairAll, called from that box,
 * either notifies, asks for missing resources, or sends RepairItemsCmd.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Model.Base;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay.EntityEffects;
using Assets.Model.Base.Gameplay.EntityEffects.Data;
using Assets.Model.Base.Gameplay.Hero.Commands;
using Assets.Model.Base.Gameplay.Hero.Data;
using Assets.Model.Base.Gameplay.Items.Data;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Troops;
using Assets.Model.Base.Gameplay.Users.Data;
using Assets.Model.Base.Network.GameServer;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Controls;
using Assets.ViewModel.Base.Common.Localization;
using Assets.ViewModel.Base.Popups;


namespace Assets.ViewModel.Base.Forms.Hero {
    public class MyHeroTabContext : RefreshableContext {
        public readonly IntProperty SkillPointsAvailable = new IntProperty();
        public readonly StringProperty HeroSkinUrl = new StringProperty();
        public readonly StringProperty Level = new StringProperty();
        public readonly IntProperty Energy = new IntProperty();
        public readonly IntProperty MaxEnergy = new IntProperty();
        public readonly IntProperty CurrentExperience = new IntProperty();
        public readonly IntProperty ExperienceOnTheLevel = new IntProperty();
        public readonly IntProperty LevelValue = new IntProperty();
        public readonly IntProperty OffStat = new IntProperty();
        public readonly IntProperty DefStat = new IntProperty();
        public readonly IntProperty SquadStat = new IntProperty();
        public readonly BoolProperty HeroSkinWasSelected = new BoolProperty();
        public readonly BoolProperty RepairButtonIsAvailable = new BoolProperty();

        public readonly MyHeroTabEquipmentSlotContext Helmet = new MyHeroTabEquipmentSlotContext();
        public readonly MyHeroTabEquipmentSlotContext Bag = new MyHeroTabEquipmentSlotContext();
        public readonly MyHeroTabEquipmentSlotContext Armor = new MyHeroTabEquipmentSlotContext();
        public readonly MyHeroTabEquipmentSlotContext Gloves = new MyHeroTabEquipmentSlotContext();
        public readonly MyHeroTabEquipmentSlotContext Grenades = new MyHeroTabEquipmentSlotContext();
        public readonly MyHeroTabEquipmentSlotContext Ammo = new MyHeroTabEquipmentSlotContext();
        public readonly MyHeroTabEquipmentSlotContext Weapon = new MyHeroTabEquipmentSlotContext();

        public readonly Collection<HeroEffectItemContext> EquipmentEffectsActive = new Collection<HeroEffectItemContext>();
        public readonly Collection<HeroEffectItemContext> EquipmentEffectsInactive = new Collection<HeroEffectItemContext>();

        public readonly BoolProperty ActiveEffectsExist = new BoolProperty();
        public readonly BoolProperty InactiveEffectsExist = new BoolProperty();

        public readonly BoolProperty IsDead = new BoolProperty();

        /// <summary>
        /// Set only in OnRepairAllClick as the total repair price minus current silver, then read
        /// by RepairAll after the dialog closes, so it reflects silver at click time. Example:
        /// price 120 with 100 silver gives 20, and a missing-resources popup follows; with 150
        /// silver it is -30, and the command is sent directly.
        /// </summary>
        private int _allEquipmentRepairMissingBerillium;

        /// <summary>
        /// Opens its own read context and builds a new list on each get, so RepairAll and
        /// CallRepairAllItemsCmd see the equipment as it is at that moment. Only items in active
        /// slots whose durability is below the maximum are included.
        /// </summary>
        private List<HeroItemObject> EquipmentItemsToRepair {
            get {
                var items = new List<HeroItemObject>();
                using (var user = AppModel.ReadUser()) {
                    items.AddRange(user.Hero.Equipment.EquipmentSlots.Where(slot => slot.IsActive && slot.Item != null && slot.Item.Durability < slot.Item.MaxDurability).Select(slot => slot.Item));
                }
                return items;
            }
        }

        public MyHeroTabContext() {
        }

        /// <summary>
        /// All seven slots share one click handler, which receives the slot's HeroSlot and opens
        /// the change-equipment form for that slot.
        /// </summary>
        protected override void Initialize(UserReadContext user) {
            Helmet.Set(HeroSlot.Helmet, OnChangeEquipmentClick);
            Bag.Set(HeroSlot.Bag, OnChangeEquipmentClick);
            Armor.Set(HeroSlot.Armor, OnChangeEquipmentClick);
            Gloves.Set(HeroSlot.Gloves, OnChangeEquipmentClick);
            Grenades.Set(HeroSlot.Grenades, OnChangeEquipmentClick);
            Ammo.Set(HeroSlot.Ammo, OnChangeEquipmentClick);
            Weapon.Set(HeroSlot.Weapon, OnChangeEquipmentClick);
        }

        protected override void Subscribe(UserReadContext user) {
            Subscriber.Enable(user.Hero.OnChanged);
            Subscriber.Enable(user.Hero.EquipmentChanged);
            Subscriber.Enable(user.Hero.StatusChanged);
            Subscriber.Enable(user.Hero.HeroEnergyChanged);
            Subscriber.Enable(user.Hero.HeroExperienceChanged);
        }

        /// <summary>
        /// Every property is set again on each call, in order, from the same user context, so the
        /// values shown match one snapshot of the hero.
        /// </summary>
        protected override void Refresh(UserReadContext user) {
            SkillPointsAvailable.Set(user.Hero.Skills.SkillPoints);
            var skin = user.Hero.GetHeroSkinType();
            HeroSkinWasSelected.Set(skin != null);
            HeroSkinUrl.Set(HeroSkinWasSelected.Value ? skin.Url : string.Empty);

            // The casts to int drop any fractional part of energy and of the characteristics
            // below.
            Energy.Set((int)user.Hero.Energy);
            LevelValue.Set(user.Hero.Level);
            Level.Set(Localizer.Instance.Localize("forms-hero_level", user.Hero.Level));

            // Experience is shown relative to the current level by subtracting the previous
            // level's cumulative total. Example: level 3, previous total 200, current total 500,
            // hero experience 350 gives CurrentExperience 150 of ExperienceOnTheLevel 300. The
            // lookup needs entries for both LevelValue and LevelValue - 1.
            var heroLevelInfoByLevel = StaticData.Current.HeroData.HeroLevelInfoByLevel;
            var curLevelInfo = heroLevelInfoByLevel[LevelValue.Value];
            var prevLevelInfo = heroLevelInfoByLevel[LevelValue.Value - 1];
            CurrentExperience.Set((int)user.Hero.Experience - prevLevelInfo.ExperiencePointsTotal);
            ExperienceOnTheLevel.Set(curLevelInfo.ExperiencePointsTotal - prevLevelInfo.ExperiencePointsTotal);

            MaxEnergy.Set((int)user.EntityEffects.HeroGetCharacteristic(EntityStatKindId.HeroEnergyCapacityLimit));
            SquadStat.Set((int)user.EntityEffects.HeroGetCharacteristic(EntityStatKindId.HeroSquadSize));
            var baseheroType = StaticData.GetObjectType((int)TroopsTypeId.HeroUnit1);
            // Attack and defence are updated only when the base hero unit type has troop info and
            // the level is within 1..LevelInfos.Length; otherwise both keep their previous values.
            if (baseheroType != null && baseheroType.TroopsInfo != null && LevelValue.Value > 0 && LevelValue.Value <= baseheroType.TroopsInfo.LevelInfos.Length) {
                OffStat.Set((int)user.EntityEffects.HeroGetCharacteristic(EntityStatKindId.TroopsAttack));
                DefStat.Set((int)user.EntityEffects.HeroGetCharacteristic(EntityStatKindId.TroopsDefenseAvg));
            }

            // Unlike EquipmentItemsToRepair, this test does not check slot activity. It also
            // requires that the hero is not dead.
            RepairButtonIsAvailable.Set(user.Hero.Equipment.EquipmentSlots.Any(e => e.Item != null && e.Item.Durability < e.Item.MaxDurability) && user.Hero.State != HeroState.Dead);

            // Both queries are limited to effects whose source is a hero item; the only difference
            // is the activation filter.
            var activeEffects = user.EntityEffects.GetFilteredStatsAndGroupEffects(null, EntityEffectsManager.StatEffectsByActivation.Active, new[] { EffectSourceKindId.HeroItem });
            var inactiveEffects = user.EntityEffects.GetFilteredStatsAndGroupEffects(null, EntityEffectsManager.StatEffectsByActivation.Inactive, new[] { EffectSourceKindId.HeroItem });
            EquipmentEffectsActive.Set(CreateItemEffectsContextsCollection(activeEffects));
            EquipmentEffectsInactive.Set(CreateItemEffectsContextsCollection(inactiveEffects));

            // These flags are read after the collections are filled, so they match the new counts;
            // an empty effect list sets its flag to false.
            ActiveEffectsExist.Set(EquipmentEffectsActive.Count > 0);
            InactiveEffectsExist.Set(EquipmentEffectsInactive.Count > 0);

            UpdateSlotsBadges(user);
        }

        /// <summary>
        /// Each slot context recomputes its own badge from the same user snapshot that Refresh
        /// used.
        /// </summary>
        private void UpdateSlotsBadges(UserReadContext user) {
            Helmet.UpdateBadge(user);
            Bag.UpdateBadge(user);
            Armor.UpdateBadge(user);
            Gloves.UpdateBadge(user);
            Grenades.UpdateBadge(user);
            Ammo.UpdateBadge(user);
            Weapon.UpdateBadge(user);
        }

        public void OnSkillsClick() {
            AppViewModel.Forms.Open(FormType.HeroSkillsForm);
        }

        public void OnCustomizeClick() {
            AppViewModel.Forms.Open(FormType.HeroCustomizationForm);
        }

        public void OnChangeEquipmentClick(HeroSlot equipmentSlot) {
            AppViewModel.Forms.Open(FormType.HeroChangeEquipmentForm, new HeroChangeEquipmentContext.State { Slot = equipmentSlot });
        }

        /// <summary>
        /// The helper call both tests and notifies, so when the hero is out of sector, nothing is
        /// priced and no dialog opens.
        /// </summary>
        public void OnRepairAllClick() {
            using (var user = AppModel.ReadUser()) {
                if (user.Hero.ShowNotificationIfHeroOutOfSector())
                    return;
            }
            var items = EquipmentItemsToRepair;
            // Only the silver part of each item's repair price is summed, and the total is
            // truncated to int.
            var equipmentRepairPrice = (int)items.Sum(item => item.GetRepairPrice().Silver);
            using (var user = AppModel.ReadUser()) {
                _allEquipmentRepairMissingBerillium = equipmentRepairPrice - (int)user.Resources.Raw.Silver;
            }

            // The dialog has a single Ok button; RepairAll receives the result and ignores
            // anything other than Ok.
            ButtonContext.AlertButtonData acceptButton = new ButtonContext.AlertButtonData {
                ButtonCaption = Localization.Get("forms-hero_repair"),
                ColorType = ButtonContext.ButtonColorType.Orange,
                Type = DialogResult.Ok
            };

            // The price and the stored shortfall are both passed as silver-only resources, so the
            // box can show the cost next to what is missing.
            AppViewModel.Dialogs.OpenMessageBox(Localization.Get("forms-hero_repairAllEquipmentFor"), 
                new[] { acceptButton },
                RepairAll,
                Resources.FromSilver(equipmentRepairPrice),
                string.Empty,
                true,
                true,
                null,
                0,
                0,
                Localization.Get("forms-hero_renovation"),
                null,
                Resources.FromSilver(_allEquipmentRepairMissingBerillium));
        }
        
        public void OnAddEnergyClick() {
            OnAddClickImpl(ItemKindId.HeroEnergy);
        }

        public void OnAddExperienceClick() {
            OnAddClickImpl(ItemKindId.HeroExperience);
        }

        public void OnResurrectClick() {
            AppViewModel.Popups.Open(PopupType.HeroResurrectPopup);
        }

        public void OnCharacteristicsClick() {
            AppViewModel.Popups.Open(PopupType.HeroCharacteristicsPopup, new HeroCharacteristicsPopupContext.State());
        }
        /// <summary>
        /// Any kind other than hero energy or experience is ignored.
        /// </summary>
        private void OnAddClickImpl(ItemKindId itemKind) {
            if (itemKind != ItemKindId.HeroEnergy && itemKind != ItemKindId.HeroExperience)
                return;

            using (var user = AppModel.ReadUser()) {
                // The || operator short-circuits, so the dead-hero notification is tried only when
                // the hero is inside the sector; either notification stops the popup from opening.
                if (user.Hero.ShowNotificationIfHeroOutOfSector() || user.Hero.ShowNotificationIfHeroDead())
                    return;
            }
            
            AppViewModel.Popups.Open(PopupType.HeroBuyOrUseEnergyOrExperiencePopup, new HeroBuyOrUseEnergyOrExperiencePopupContext.State { PopupMode = itemKind });
        }

        /// <summary>
        /// The list is presized to the input count, and one context is made per effect in input
        /// order.
        /// </summary>
        private IEnumerable<HeroEffectItemContext> CreateItemEffectsContextsCollection(IList<EntityStat> grouppedEffects) {
            var effectsToShow = new List<HeroEffectItemContext>(grouppedEffects.Count);

            for (int i = 0; i < grouppedEffects.Count; i++) {
                var effect = new HeroEffectItemContext();
                // Uses AppModel.ResidentUserContext rather than the context passed to Refresh. The
                // flag is true for odd indices, so the 2nd, 4th and later rows get it.
                effect.Set(AppModel.ResidentUserContext, grouppedEffects[i], i % 2 == 1);
                effectsToShow.Add(effect);
            }
            return effectsToShow;
        }

        /// <summary>
        /// The repair list is checked again here because the equipment can change while the dialog
        /// is open; an empty list only shows the "durability is full" notification.
        /// </summary>
        private void RepairAll(DialogResult result) {
            if (result != DialogResult.Ok)
                return;

            if (EquipmentItemsToRepair.Count == 0) {
                AppModel.Notifications.PushLocalizedNotification(Localizer.Instance.Localize("notification-repairing_durabilityIsFull"), NotificationGroupId.None);
            } else if (_allEquipmentRepairMissingBerillium > 0) {
                // Берилла не хватает, отправляем диалог
                AppViewModel.Dialogs.ShowMissingResourcesPopup(Resources.FromSilver(_allEquipmentRepairMissingBerillium), MissingResPopupCallback);
            } else {
                // Reached when the shortfall is zero or negative, so no missing resources are
                // passed.
                CallRepairAllItemsCmd();
            }
        }

        /// <summary>
        /// Item ids are collected when the command is built, not taken from the click. missingRes
        /// is null when silver was enough, and the success notification is pushed only through
        /// IfOk.
        /// </summary>
        private void CallRepairAllItemsCmd(Resources missingRes = null) {
            new RepairItemsCmd(EquipmentItemsToRepair.Select(item => item.Id).ToList(), missingRes, true)
                .IfOk(cmd => {
                    AppModel.Notifications.PushLocalizedNotification(Localizer.Instance.Localize("forms-hero_NotificationEquipmentRepaired"), NotificationGroupId.None);
                })
                .Execute();
        }

        /// <summary>
        /// The price argument is not used; only the missing resources chosen in the popup are
        /// forwarded to the repair command.
        /// </summary>
        private void MissingResPopupCallback(Resources missingRes, Resources price) {
            CallRepairAllItemsCmd(missingRes);
        }
    }
}
