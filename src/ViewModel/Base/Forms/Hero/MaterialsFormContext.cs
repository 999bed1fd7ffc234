/*
 * Builds the hero's materials grid: one cell for each material type and grade the hero holds,
 * padded with empty cells and sorted. A click selects the cell through a selection holder and
 * passes its data to the shared MaterialInfoContext, which shows or hides the detail panel. The
 * selection holder is created in OnEnabled and disposed in OnDisabled, so Refresh and the click
 * handlers depend on it existing in between. Each refresh first clears the selection and the
 * detail panel.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Static.Data;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Common.Misc;
using Assets.ViewModel.Base.Common.Navigation;
using Assets.ViewModel.Base.Popups.Hero;

namespace Assets.ViewModel.Base.Forms.Hero
{
    public class MaterialsFormContext : FormContext<MaterialsFormContext.State>
    {
        /// <summary>
        /// The form needs no opening parameters, so its state type is empty.
        /// </summary>
        public class State { }

        /// <summary>
        /// Number of cells per grid row, used to round the padded cell count up to whole rows.
        /// </summary>
        private const int MatsCountInLine = 5;

        public readonly Collection<MaterialContext> Materials = new Collection<MaterialContext>();
        public readonly BoolProperty                InfoBlockVisibility = new BoolProperty();
        public readonly MaterialInfoContext         MaterialInfo = new MaterialInfoContext();
        public readonly IntProperty                 HeroLevel = new IntProperty();

        private SelectionHolder<MaterialContext> _selectionHolder;

        public MaterialsFormContext() { }


        protected override void Initialize(Model.Base.Gameplay.UserReadContext user)
        {
            CheckEmptyState();
            TitleText.SetLocalizedValue("forms-forgeForm_storeType_materialsCaption");
            CanGoBack.Set(true);
        }

        protected override void Subscribe(Model.Base.Gameplay.UserReadContext user)
        {
            // Registers the hero's materials-changed event with the form's subscriber.
            Subscriber.Enable(user.Hero.MaterialsChanged);
        }


        protected override void OnEnabled()
        {
            _selectionHolder = new SelectionHolder<MaterialContext>(true);
        }

        protected override void OnDisabled()
        {
            _selectionHolder.Dispose();
        }

        protected override void Refresh(Model.Base.Gameplay.UserReadContext user)
        {
            ResetSelection();
            HeroLevel.Set(user.Hero.Level);

            var tuples = new List<MaterialItemData>();
            var materialGradesByType = user.Hero.HeroData.CraftMaterials.MaterialGradesByType;
            var matsCount = 0;
            // Each dictionary value is an array of counts indexed by grade. Every non-zero count
            // becomes one grid entry with that grade, type key and count.
            for (var i = 0; i < materialGradesByType.Count; i++)
            {
                for (var j = 0; j < materialGradesByType.ElementAt(i).Value.Length; j++)
                {
                    var pair = materialGradesByType.ElementAt(i);
                    if (pair.Value[j] != 0)
                    {
                        tuples.Add(new MaterialItemData { Grade = j, TypeId = materialGradesByType.ElementAt(i).Key, Count = materialGradesByType.ElementAt(i).Value[j] });
                        matsCount++;
                    }
                }
            }

            var starterMatsCount = 0;
            // Up to the inventory limit, the grid is always padded to exactly the limit. Past it,
            // the count is rounded up to the next multiple of five, for example 23 entries: 23 % 5
            // = 3, so 23 + 5 - 3 = 25 cells.
            if (matsCount <= StaticData.Current.HeroData.MaterialsInventoryLimit) // always create empty slots to limit
                starterMatsCount = StaticData.Current.HeroData.MaterialsInventoryLimit;
            else // if we reached limit then create empty slots to fill the last row
            {
                var fullness = matsCount % MatsCountInLine;
                starterMatsCount = fullness > 0 ? matsCount + MatsCountInLine - fullness : matsCount;
            }

            // Empty entries are default MaterialItemData objects that fill the remaining cells.
            for (; matsCount < starterMatsCount; matsCount++) // add empty tuples to fill the count of slots
                tuples.Add(new MaterialItemData());

            // Ordering is by grade, highest first, then by count, highest first. Empty entries are
            // sorted by their default values under the same keys.
            var dTuples = tuples.OrderByDescending(tuple => tuple.Grade).ThenByDescending(tuple => tuple.Count).ToList(); // sort by descending

            Materials.Set(dTuples, tuple => new MaterialContext(tuple, true, OnMaterialClick, false, true));
        }

        public void OnMaterialClick(MaterialItemData materialData, MaterialContext matContext)
        {
            // The holder and the info panel each toggle, so clicking the selected cell again
            // clears both together.
            _selectionHolder.ToggleSelection(matContext);
            MaterialInfo.SetData(materialData);
        }

        public void ResetSelection()
        {
            _selectionHolder.ToggleSelection(null);
            MaterialInfo.SetData(null);
        }

        public void OnGetMaterialsButtonClick()
        {
            AppViewModel.Popups.Open(PopupType.HeroGetMaterialsPopup);
        }
    }
}
