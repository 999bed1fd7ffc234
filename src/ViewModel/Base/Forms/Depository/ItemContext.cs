/*
 * Drives the bindings of one item cell. Set copies an item type's icon URLs and capacity text, the
 * stack count and a sale label into properties. It then picks which content parts to show and an
 * icon kind number from the item's kind. The icon kind also decides what a click does: troop-kind
 * icons open an object info form, and others open an artifact or item info popup.
 * Set(ItemIconKind) on its own turns clicks off, while the item path leaves DisableClick as it
 * was.
 */
using System;
using System.Linq;
using Assets.Model.Base;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Gameplay.Items.Data;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Troops;
using Assets.ViewModel.Base.Common;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Common.Misc;
using Assets.ViewModel.Base.Common.Navigation;
using Assets.ViewModel.Base.Popups;
using Assets.ViewModel.Base.Forms;

namespace Assets.ViewModel.Base.Forms.Depository
{
    public class ItemContext : SimpleContext
    {
        private ItemType _itemType;
        public readonly BoolProperty ShowStackAmount = new BoolProperty();
        public readonly BoolProperty ShowContentAmount = new BoolProperty();
        public readonly BoolProperty ShowItemType = new BoolProperty();

        /// <summary>
        /// Stores an ItemIconKind as an int; OnItemIconClicked compares it with Troop to choose
        /// between the form and a popup.
        /// </summary>
        public readonly IntProperty CurrentItemNumber = new IntProperty(0);
        /// <summary>
        /// Set true by Set(ItemIconKind). Set(ItemType, ...) never resets it, so a reused context
        /// that was once set by kind stays unclickable.
        /// </summary>
        public readonly BoolProperty DisableClick = new BoolProperty(false);
        private bool _canBeSold;
        private bool _showCount; 
        private Action _useAction;
        public readonly StringProperty StackDescription = new StringProperty();

        public readonly IntProperty StackDescriptionColorIndex = new IntProperty(0);
        public readonly StringProperty IconUrl = new StringProperty();
        public readonly StringProperty SubIconUrl = new StringProperty();
        public readonly BoolProperty IsBundleImage = new BoolProperty();

        public readonly IntProperty ItemsCount = new IntProperty(0);
        public readonly StringProperty SaleLabel = new StringProperty();

        public enum ItemIconKind
        {
            Item = 0,
            Troop,
            Artifact, 
            Technology,
            Crystals,
            Experiance,
            HeroExperience,
            Silver
        }

        public ItemContext()
        {
            
        }

        /// <summary>
        /// Order matters here, because Set(itemType.KindId) runs after the count is stored and may
        /// change CurrentItemNumber. Kinds with no icon case keep the number already there, which
        /// is 0 (Item) for a new context. These kinds are Resources, SectorShield, ItemEffect and
        /// the default.
        /// </summary>
        public virtual ItemContext Set(ItemType itemType, int count, bool showCount = true, bool canBeSold = false, Action useAction = null)
        {
            _itemType = itemType;
            _canBeSold = canBeSold;
            _useAction = useAction;
            _showCount = showCount;

            FillFields(itemType);

            ItemsCount.Set(count);
            // The stack amount shows only above one item: a count of 1 hides it, and a count of 5
            // with showCount true shows it.
            ShowStackAmount.Set(_showCount && ItemsCount.Value > 1);

            Set(itemType.KindId);

            SetSaleLabel();            
            return this;
        }

        public virtual ItemContext Set(ItemIconKind kind)
        {
            CurrentItemNumber.Set((int)kind);
            DisableClick.Set(true);
            IsBundleImage.Set(false);
            return this;
        }

        /// <summary>
        /// Method expects a click to be handled.
        /// </summary>
        public void OnItemIconClicked()
        {
            // Clicks do nothing while DisableClick is set.
            if (DisableClick.Value) return;
            if (CurrentItemNumber.Value == (int)ItemIconKind.Troop) OpenForm();
            else OpenPopup();
        }

        private void SetSaleLabel()
        {
            int coef;
            // The label is set only when a daily event has a coefficient for this item id; for
            // example, coef 20 gives "SALE\n+20%". Otherwise the previous label stays.
            if (AppModel.DailyEvents.TryGetCoefForAffectedId(_itemType.Id, out coef))
                SaleLabel.Set(string.Format("SALE\n+{0}%", coef));
        }
        /// <summary>
        /// Re-reads the count from the user's items inside a read context that the using block
        /// disposes. It applies the same more-than-one rule as Set.
        /// </summary>
        private void UpdateStackCount()
        {
            using (var ctx = AppModel.ReadUser())
            {
                ItemsCount.Set(ctx.Items.GetItemsCount(_itemType.Id));
                ShowStackAmount.Set(_showCount && ItemsCount.Value >1);
            }
        }
        private void SetContentPartsVisibility(bool showContentAmount = false, bool showItemType = false)
        {
            ShowContentAmount.Set(showContentAmount);
            ShowItemType.Set(showItemType);
        }

        private void FillFields(ItemType itemType)
        {
            StackDescription.Set(itemType.GraphicsInfo.CapacityDescription);
            IconUrl.Set(itemType.GraphicsInfo.IconUrl);
            SubIconUrl.Set(itemType.GraphicsInfo.SubIconUrl);
        }

        private void Set(ItemKindId kindId)
        {
            switch (kindId)
            {
                case ItemKindId.TimeBoost:                                        
                    SetContentPartsVisibility(true);
                    CurrentItemNumber.Set((int)ItemIconKind.Item);                                        
                    break;

                case ItemKindId.Troops:                    
                    SetContentPartsVisibility(true, true);
                    CurrentItemNumber.Set((int)ItemIconKind.Troop);
                    // Uses the first troop type in CountByType, cast to TroopsTypeId. First
                    // expects the pack to hold at least one entry and throws on an empty one.
                    var model = (TroopsTypeId)_itemType.Troops.CountByType.First().Key;                
                    IsBundleImage.Set(model.HasBundleImage());                    
                    break;

                case ItemKindId.Artifact:
                    SetContentPartsVisibility();
                    CurrentItemNumber.Set((int)ItemIconKind.Artifact);
                    break;

                case ItemKindId.Resources:
                    SetContentPartsVisibility(true);
                    break;

                case ItemKindId.Technology:
                    SetContentPartsVisibility(showItemType:true);
                    CurrentItemNumber.Set((int)ItemIconKind.Technology);
                    break;

                case ItemKindId.MovementBoost:
                    SetContentPartsVisibility(true);
                    CurrentItemNumber.Set((int)ItemIconKind.Item);                   
                    break;

                case ItemKindId.SectorShield:
                    SetContentPartsVisibility(true);
                    break;

                case ItemKindId.ItemEffect:
                    // Content amount shows only when capacity text exists and the effect type is
                    // set and is not AddLocations; the item type part stays hidden.
                    SetContentPartsVisibility(_itemType.GraphicsInfo.CapacityDescription != null && _itemType.EffectTypeId.HasValue && _itemType.EffectTypeId.Value != ItemEffectTypeId.AddLocations);                                                            
                    break;

                case ItemKindId.ConstructionItemPack:                   
                case ItemKindId.UnitUpgradeItemPack:
                case ItemKindId.TechResearchItemPack:                
                case ItemKindId.HeroEnergy:
                case ItemKindId.HeroExperience:
                    SetContentPartsVisibility(true);
                    CurrentItemNumber.Set((int)ItemIconKind.Item);                    
                    break;

                case ItemKindId.Missile:
                    SetContentPartsVisibility(showItemType: true);
                    // Missiles take the Troop icon kind, so a click opens the object info form as
                    // it does for troops.
                    CurrentItemNumber.Set((int)ItemIconKind.Troop);
                    break;

                default:                    
                    SetContentPartsVisibility();

                    break;
            }
        }
     
        private void OpenForm()
        {
            // Only troop-kind icons reach this method. A missile opens the info of its Missile
            // type when one is set, and a troop pack opens the info of its first troop type.
            if (_itemType == null) return;

            if (_itemType.KindId == ItemKindId.Missile && _itemType.Missile.HasValue)            
                AppViewModel.Forms.OpenObjectInfo(StaticData.GetObjectType((int)_itemType.Missile.Value));

            if (_itemType.KindId == ItemKindId.Troops)
                AppViewModel.Forms.OpenObjectInfo(StaticData.GetObjectType(_itemType.Troops.CountByType.Keys.First()));
        }

        private void OpenPopup()
        {
            if (_itemType.KindId == ItemKindId.Artifact)
            {
                // An artifact without an id does nothing on click.
                if (!_itemType.ArtifactId.HasValue) return; 

                AppViewModel.Alerts.Open(PopupType.ArtifactNavigationPopup, new ArtifactNavigationContext.NonArsenalState(_itemType.ArtifactId.Value));
                return;
            }

            
            // Items that cannot be sold open a plain info popup as an alert. Sellable ones open it
            // as an overlay form carrying the use action and the depository flag.
            if (!_canBeSold)                
                AppViewModel.Alerts.Open(PopupType.InfoPopup, new InfoPopupContext.State { Kind = InfoPopupContext.Kind.Item, ItemId = _itemType.Id});                
            else                
                AppViewModel.OverlayForms.Open(PopupType.InfoPopup, new InfoPopupContext.State { Kind = InfoPopupContext.Kind.Item, ItemId = _itemType.Id, UseAction= _useAction, IsOpenedFromDepository =true });
        }

    }

   
}
