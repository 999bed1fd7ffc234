using Assets.Model.Base;
using Assets.Model.Base.Common.Misc;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Hero.Data;
using Assets.Model.Base.Gameplay.Items.Commands;
using Assets.Model.Base.Gameplay.Items.Data;
using Assets.Model.Base.Gameplay.Static;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Controls;
using Assets.ViewModel.Base.Popups;
using System;
using Assets.ViewModel.Base.Common.Contextes;

namespace Assets.ViewModel.Base.Forms.Depository
{
    /// <summary>
    /// Popup that describes one owned item or resource and, for items opened from the depository,
    /// offers selling and using it.
    /// </summary>
    public class InfoPopupContext : PopupContextRefreshable<InfoPopupContext.State>
    {
        public readonly StringProperty Name = new StringProperty();
        public readonly StringProperty Description = new StringProperty();
        public readonly StringProperty Icon = new StringProperty();
        public readonly ItemContext ItemIcon = new ItemContext();

        public readonly Property<ItemType> Item = new Property<ItemType>();

        public readonly BoolProperty IconActive = new BoolProperty();
        public readonly BoolProperty CanBeUsed = new BoolProperty();
        public readonly BoolProperty CanBeSold = new BoolProperty();
        public readonly ResourcesContext SellPrice = new ResourcesContext();

        public class State
        {
            public int? ItemId;
            public Kind Kind;
            public Action UseAction;
            public bool IsOpenedFromDepository;
        }

        /// <summary>
        /// Numeric values are not in declaration order: Silver is 5, so stored or serialized values
        /// must keep these numbers.
        /// </summary>
        public enum Kind
        {
            Item = 0,
            Crystals = 1,
            Silver = 5,
            Experiance = 2,
            Materials = 3,
            HeroExperience = 4,
        }

        protected override void Set()
        {
            FillFields();
        }

        protected override void Subscribe(UserReadContext user)
        {
            // Item count changes trigger Refresh, which can close the popup once the last copy is
            // gone.
            Subscriber.Enable(user.Items.ItemsChanged);
        }

        protected override void Refresh(UserReadContext user)
        {
            FillFields();
        }

        /// <summary>
        /// Only Item and Materials need ItemId; for Materials a null ItemId leaves every field
        /// unset.
        /// </summary>
        private void FillFields()
        {
            switch (CurrentState.Kind)
            {
                case Kind.Item:
                    FillItem();
                    break;
                case Kind.Experiance:
                    Name.Set(Model.Base.Common.Localization.Localizer.Instance.Localize("forms-common_experience"));
                    Description.Set(Model.Base.Common.Localization.Localizer.Instance.Localize("forms-common_experience_description"));
                    ItemIcon.Set(ItemContext.ItemIconKind.Experiance);
                    break;
                case Kind.Crystals:
                    Name.Set(Model.Base.Common.Localization.Localizer.Instance.Localize("forms-common_crystalls"));
                    Description.Set(Model.Base.Common.Localization.Localizer.Instance.Localize("forms-common_crystalls_description"));
                    ItemIcon.Set(ItemContext.ItemIconKind.Crystals);
                    break;
                case Kind.Materials:
                    // Materials use the hero craft material table, so ItemId here is a craft
                    // material id, not an item id.
                    if (CurrentState.ItemId != null)
                    {
                        var craftMaterial = StaticData.Current.HeroData.GetCraftMaterialType(CurrentState.ItemId.Value);
                        Name.Set(craftMaterial.Name);
                        Description.Set(Model.Base.Common.Localization.Localizer.Instance.Localize("forms-common_materials_description"));
                        IconActive.Set(true);
                        Icon.Set(craftMaterial.Url);
                    }
                    break;
                case Kind.HeroExperience:
                    Name.Set(Model.Base.Common.Localization.Localizer.Instance.Localize("forms-common_heroExperience_name"));
                    Description.Set(Model.Base.Common.Localization.Localizer.Instance.Localize("forms-common_heroExperience_description"));
                    ItemIcon.Set(ItemContext.ItemIconKind.HeroExperience);
                    break;
                case Kind.Silver:
                    Name.Set(Model.Base.Common.Localization.Localizer.Instance.Localize("forms-common_silver"));
                    Description.Set(Model.Base.Common.Localization.Localizer.Instance.Localize("forms-common_silver_description"));
                    ItemIcon.Set(ItemContext.ItemIconKind.Silver);
                    break;
            }
        }

        private void FillItem()
        {
            if (CurrentState.ItemId != null)
            {
                var itemType = StaticData.Current.GetItemType(CurrentState.ItemId.Value);
                if (itemType == null)
                {
                    return;
                }
                int itemsCount;
                using (var user = AppModel.ReadUser())
                {
                    itemsCount = user.Items.GetItemsCount(itemType.Id);
                    // From the depository, a zero count with no active copy means nothing is left
                    // to show, so the popup closes instead of rendering.
                    if (CurrentState.IsOpenedFromDepository && itemsCount == 0 && !user.Items.IsSuchItemActive(itemType.Id))
                    {
                        ClosePopup();
                        return;
                    }
                }
                Item.Set(itemType);

                Name.Set(Item.Value.GraphicsInfo.Name);
                Description.Set(Item.Value.GraphicsInfo.Description);

                // The count is shown only in the depository view; CurrentState is dereferenced
                // above, so its null check here never changes the result.
                ItemIcon.Set(Item, itemsCount, CurrentState != null && CurrentState.IsOpenedFromDepository);
                ItemIcon.DisableClick.Set(true);

                // Selling needs the depository view, a non-empty sell price and at least one copy
                // owned.
                var canBeSold = CurrentState.IsOpenedFromDepository && itemType.SaleableInfo != null
                                && itemType.SaleableInfo.SellPrice != null && !itemType.SaleableInfo.SellPrice.IsEmpty() && itemsCount > 0;
                CanBeSold.Set(canBeSold);
                if (CanBeSold)
                {
                    SellPrice.Set(itemType.SaleableInfo.SellPrice, string.Empty);
                }

                // Use is offered only when selling is also possible, so an item without a sell
                // price cannot be used from here even with a UseAction.
                CanBeUsed.Set(CanBeSold && CurrentState.UseAction != null);
            }
        }

        public void ClosePopup()
        {
            Close(false);
        }

        public void SellItem()
        {
            if (CanBeSold.Value && Item != null && Item.Value != null)
            {
                // If adding the sale resources is not accepted by the check, the player is asked
                // to confirm before the sale runs.
                if (UsersHelper.CheckResourcesAddSave(SellPrice.Resources))
                {
                    ExecuteCommand();
                }
                else
                {
                    AppViewModel.Dialogs.OpenMessageBox(string.Format("{0}\n\n{1}", Model.Base.Common.Localization.Localizer.Instance.Localize("forms-formItems_resourcesWarning_title"), Model.Base.Common.Localization.Localizer.Instance.Localize("itemsPopup_sell_resources_warning_message")),
                        DialogResult.Yes | DialogResult.No, true, result =>
                        {
                            if (result == DialogResult.Yes)
                            {
                                ExecuteCommand();
                            }
                        });
                }
            }
        }

        public void UseItem()
        {
            if (CurrentState.UseAction != null)
            {
                CurrentState.UseAction();
            }
        }

        /// <summary>
        /// Name is read when the command succeeds, so the notice shows whatever name is current
        /// then.
        /// </summary>
        private void ExecuteCommand()
        {
            new SellItemCmd(Item.Value.Id).IfOk(a =>
                Model.Base.AppModel.Notifications.PushLocalizedNotification(string.Format(Model.Base.Common.Localization.Localizer.Instance.Localize("forms-formDepository-itemSold"), Name.Value))
            ).Execute();
        }
    }
}
