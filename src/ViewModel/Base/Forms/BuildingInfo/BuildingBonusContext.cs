/*
 * Presents one building bonus as a localized name, a value text and resources, plus visibility
 * flags derived from them. SetFake fills fixed sample values instead of a bonus.
 */
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Gameplay.Common;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Controls;

namespace Assets.ViewModel.Base.Forms.BuildingInfo
{
    public class BuildingBonusContext : SimpleContext, ISettableContext<BuildingBonus>
    {
        public readonly StringProperty Name = new StringProperty();
        public readonly StringProperty Value = new StringProperty();
        public readonly BoolProperty ValueVisibility = new BoolProperty();
        public readonly ResourcesContext Resources = new ResourcesContext();
        public readonly BoolProperty BonusVisibility = new BoolProperty();
        public readonly BoolProperty IsResourceProduction = new BoolProperty();

        /// <summary>
        /// These fixed sample values come from no bonus, and IsResourceProduction is left as it
        /// was.
        /// </summary>
        public void SetFake()
        {
            Name.Set(string.Format("{0}:", "Производит"));
            Value.Set("150%");
            ValueVisibility.Set(true);
            Resources.Set(new Resources(100, 100, 100, 100), string.Empty);
            BonusVisibility.Set(true);
        }

        public void Set(BuildingBonus buildingBonus)
        {
            Name.Set(Localizer.Instance.Localize(buildingBonus.Name));
            Value.Set(buildingBonus.Value);
            // The value is hidden when the bonus value text is null or empty.
            ValueVisibility.Set(!string.IsNullOrEmpty(Value.Value));
            Resources.Set(buildingBonus.Resources, buildingBonus.PostValue);
            // The bonus row shows when either the resources or the value text is visible, which
            // relies on both having been set just above.
            BonusVisibility.Set(Resources.IsVisible || ValueVisibility);
            IsResourceProduction.Set(buildingBonus.IsResourcesProduction);

            // For extractor rigs only Titanite and Uranium are forced to show when empty, and the
            // other resources keep their current setting. Every other bonus hides all empty
            // resources.
            if (buildingBonus.IsExtractorRig)
            {
                Resources.Titanite.IsHideEmpty = false;
                Resources.Uranium.IsHideEmpty = false;
            }
            else
            {
                Resources.IsHideEmpty = true;
            }
        }
    }
}
