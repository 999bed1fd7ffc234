/*
 * Shows a newly crafted hero item and can open the equipment form on the tab that matches it, with
 * the item preselected. The state supplies the item id and whether the item is a weapon.
 */
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Common.Logging;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay.Hero;
using Assets.Model.Base.Gameplay.Hero.Data;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Forms.Hero;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay;

namespace Assets.ViewModel.Base.Popups.Hero
{
    public class ReceiveCraftedHeroItemPopupContext : PopupContext<ReceiveCraftedHeroItemPopupContext.State>
    {
        public readonly HeroItemContext ItemSlot = new HeroItemContext();
        public readonly BoolProperty IsWeapon = new BoolProperty();
        public readonly StringProperty ItemTypeText = new StringProperty();
        public readonly StringProperty ItemQualityText = new StringProperty();


        protected override void Set()
        {
            ItemSlot.Set(CurrentState.ItemId, null, null);
            IsWeapon.Set(CurrentState.IsWeapon);
            // Both labels are localized captions ending in a colon.
            ItemTypeText.Set(string.Format("{0}:", Localizer.Instance.Localize("forms-hero_heroItemType")));
            ItemQualityText.Set(string.Format("{0}:", Localizer.Instance.Localize("forms-hero_heroItemQuality")));
        }


        public void OnCloseClick()
        {
            Close(false);
        }


        public void OnGoToItemsStorageClick()
        {
            // The tab follows IsWeapon, either Weapon or Clothes. This popup itself is not closed
            // here.
            AppViewModel.Forms.Open(
                FormType.ClothesForm,
                new ClothesFormContext.State
                    {
                        TabToOpen = CurrentState.IsWeapon ? ClothesFormContext.EquipmentTabs.Weapon : ClothesFormContext.EquipmentTabs.Clothes,
                        ItemIdToSelect = CurrentState.ItemId
                    });
        }


        public class State
        {
            public bool IsWeapon;
            public long ItemId;
        }
    }
}
