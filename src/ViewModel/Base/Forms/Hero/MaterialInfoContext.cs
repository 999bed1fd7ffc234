/*
 * Drives the detail panel for one material picked in the hero's materials grid. SetData works as a
 * toggle: picking the same type and grade again, or passing null, hides the panel, while any other
 * pick fills the name, grade, count and per-piece silver price. The chosen sale amount starts at
 * one, can be changed through the calculator popup, and sets the total price label. The sell and
 * merge handlers open their popups with the held material, and do nothing while no material is
 * held.
 */
using Assets.Model.Base;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Static.Data;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Common.Navigation;
using Assets.ViewModel.Base.Popups.Hero;
using Assets.ViewModel.Base.TDR.Popups;
using UnityEngine;

namespace Assets.ViewModel.Base.Forms.Hero
{
    public class MaterialInfoContext : SimpleContext
    {
        private const  int               InitialMaterialsCount = 1;
        private        int               _materialsCountForSale;
        private        int               _priceForPiece;
        private        MaterialItemData  _materialData;
        public readonly BoolProperty     MaterialIsSelected = new BoolProperty(false);
        public readonly MaterialContext  MaterialSlot = new MaterialContext();
        public readonly StringProperty   Name = new StringProperty();
        public readonly IntProperty      Grade = new IntProperty();
        public readonly StringProperty   GradeText = new StringProperty();
        public readonly StringProperty   Count = new StringProperty();
        public readonly StringProperty   PriceLabel = new StringProperty();
        public readonly StringProperty   ChosenMaterialForSellCount = new StringProperty();


        public MaterialInfoContext() { }


        public void SetData(MaterialItemData materialData)
        {
            // Two entries match when both TypeId and Grade are equal, so a second click on the
            // same cell closes the panel, but clicking another grade of the same type reopens it
            // with the new data.
            if (materialData == null || _materialData != null && materialData.TypeId == _materialData.TypeId && materialData.Grade == _materialData.Grade) // if not first selection and we have not selected another material then we hide mats description
            {
                MaterialIsSelected.Set(false);

                // Clearing the held data makes OpenCalculator, OnSellButtonClick and
                // OnMergeButtonClick return early until a new material is set.
                _materialData = null;
            }
            else // if selected new material or first selection then we open mats description
            {
                _materialData = materialData;
                var materialType = StaticData.Current.HeroData.CraftMaterialById[materialData.TypeId];

                MaterialIsSelected.Set(true);
                Name.Set(materialType.Name);
                Grade.Set(_materialData.Grade);
                GradeText.Set(Localizer.Instance.Localize($"forms-hero_gradeName_{materialData.Grade}"));
                Count.Set(materialData.Count);
                // The silver sell price for this grade is cast to float and rounded to an int,
                // then used as the price of one piece.
                _priceForPiece = Mathf.RoundToInt((float) materialType.GradeInfos[_materialData.Grade].SellPrice.Silver);
                // Each new selection resets the sale amount to one piece. For example, a per-piece
                // price of 15 gives a price label of 15 until the calculator changes the amount.
                _materialsCountForSale = InitialMaterialsCount;
                UpdateSellData();

                MaterialSlot.SetData(materialData, true, null, false, true);
            }
        }

        public void OpenCalculator()
        {
            if (_materialData == null)
                return;

            // The calculator is limited to between one piece and the number held. It opens at 0,
            // and the minimum is not checked while the player types.
            var state = new CalculatorPopupContext.State
            {
                NeedToUseSignedValues = false,
                SimpleValue = true,
                OnOkClickAction = OnCalculatorValueSet,
                StickToLeft = true,
                MinValue = InitialMaterialsCount,
                MaxValue = _materialData.Count,
                FirstInitialValue = 0,
                IgnoreMinValueDuringInput = true
            };
            AppViewModel.Popups.Open(PopupType.CalculatorPopup, state);
        }

        public void OnCalculatorValueSet(CalculatorDataFields data)
        {
            // The calculator's first field is read as an int with int.Parse, which throws on text
            // that is not a number.
            _materialsCountForSale = int.Parse(data.FirstField);
            UpdateSellData();
        }

        private void UpdateSellData()
        {
            ChosenMaterialForSellCount.Set(_materialsCountForSale);
            // Total price is the per-piece price times the amount, for example 15 × 4 = 60.
            PriceLabel.Set(_priceForPiece * _materialsCountForSale);
        }

        #region Button handlers

        public void OnSellButtonClick()
        {
            if (_materialData == null)
                return;

            AppViewModel.Popups.Open(PopupType.SellMaterialPopup, new SellMaterialPopupContext.State
            {
                MaterialsCountForSell = _materialsCountForSale,
                Data = _materialData
            });
        }

        public void OnMergeButtonClick()
        {
            if (_materialData == null)
                return;

            // Grades are checked against GradesCount - 1 as the top index, so with five grades a
            // grade-4 material shows a notification instead of the merge popup.
            if (_materialData.Grade >= StaticHeroData.GradesCount - 1)
            {
                AppModel.Notifications.Push("notification-hero_materialsMergeHighestGrade");
                return;
            }

            AppViewModel.Popups.Open(PopupType.MergeMaterialsPopup, new MergeMaterialsPopupContext.State
            {
                Data = _materialData,
            });
        }
        #endregion
    }
}
