/*
 * Lists every grade of one craft material so the user can pick a grade, then passes the choice to
 * a callback from the state. The whole list is rebuilt in Refresh, not in Set. The selection
 * holder is created on enable and disposed on disable, so selection lasts only while the popup is
 * enabled. The clicked grade is always shown and preselected.
 */
using System;
using Assets.Model.Base.Gameplay.Hero;
using Assets.Model.Base.Gameplay.Hero.Data;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Common.Misc;
using Assets.ViewModel.Base.Forms.Hero;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay;

namespace Assets.ViewModel.Base.Popups.Hero
{
    public class SelectMaterialsForCraftPopupContext : PopupContextRefreshable<SelectMaterialsForCraftPopupContext.State>
    {
        public readonly StringProperty MaterialName = new StringProperty();
        public readonly Collection<MaterialContextWithGradeLabel> Materials = new Collection<MaterialContextWithGradeLabel>();
        /// <summary>
        /// Replaced in OnEnabled and disposed in OnDisabled, so each enable works with a fresh
        /// holder.
        /// </summary>
        private SelectionHolder<MaterialContext> _selectionHolder = new SelectionHolder<MaterialContext>(false);
        private int _selectedGrade;


        protected override void Set()
        {

        }


        protected override void OnEnabled()
        {
            _selectionHolder = new SelectionHolder<MaterialContext>(false);
        }


        protected override void OnDisabled()
        {
            _selectionHolder.Dispose();
        }


        protected override void Refresh(UserReadContext user)
        {
            var typeId = CurrentState.ClickedMaterial.TypeId;
            CraftMaterialType sceneObject = StaticData.Current.HeroData.GetCraftMaterialType(typeId);
            MaterialName.Set(sceneObject.Name);
            // The user's counts per grade, indexed by grade number, like AvailableMaterialGrades.
            var userMaterialGrades = user.Hero.HeroData.CraftMaterials.MaterialGradesByType[typeId];
            Materials.Clear();
            // One entry per grade index. The user's stock is shown only when the available count
            // for that grade is positive, and 0 otherwise.
            for (int i = 0; i < CurrentState.AvailableMaterialGrades.Length; i++)
            {
                var materialData = new MaterialItemData
                {
                    Grade = i,
                    Count = CurrentState.AvailableMaterialGrades[i] > 0 ? userMaterialGrades[i] : 0,
                    TypeId = typeId
                };

                if (i == CurrentState.ClickedMaterial.Grade && CurrentState.AvailableMaterialGrades[i] == 0) // чтобы материал точно был в списке
                {
                    // Raising the count to 1 also keeps OnGradeSelect from ignoring the clicked
                    // grade.
                    materialData.Count++;
                }
                var mat = new MaterialContextWithGradeLabel(materialData, true, OnGradeSelect, true);
                Materials.Add(mat);
                if (i == CurrentState.ClickedMaterial.Grade)
                {
                    // Preselects the clicked grade, matching the _selectedGrade value set after
                    // the loop.
                    _selectionHolder.ToggleSelection(mat);
                }
            }
            _selectedGrade = CurrentState.ClickedMaterial.Grade;
        }


        public void OnGradeSelect(MaterialItemData materialData, MaterialContext matContext)
        {
            // Grades with no count cannot be selected.
            if (materialData.Count == 0)
                return;

            _selectionHolder.ToggleSelection(matContext);

            _selectedGrade = materialData.Grade;
        }


        public void OnChooseButtonClick()
        {
            if (CurrentState.SetGradeAction != null)
            {
                // The callback receives the type id, the originally clicked grade and the newly
                // selected grade, in that order.
                CurrentState.SetGradeAction(
                    CurrentState.ClickedMaterial.TypeId,
                    CurrentState.ClickedMaterial.Grade,
                    _selectedGrade);
            }

            ClosePopup();
        }


        public void ClosePopup()
        {
            Close(false);
        }


        public class State
        {
            public MaterialItemData ClickedMaterial;
            public int[] AvailableMaterialGrades;
            public Action<int, int, int> SetGradeAction;
        }
    }
}
