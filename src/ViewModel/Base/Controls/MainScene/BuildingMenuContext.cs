/*
 * Turns the sector's editing state into enable flags for the building menu and sends the menu's
 * button clicks back to the sector. Subscribe attaches one handler per sector property, and each
 * handler copies the new value into a flag when that property changes. Until the first change,
 * each flag keeps its initial value. Flipping depends on two conditions, so each condition is kept
 * in its own flag, and FlippingIsPossible is recomputed as their AND whenever either side changes.
 */
using Assets.Model.Base.Gameplay;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using BoolProperty = Assets.ViewModel.Base.Common.Contextes.Core.BoolProperty;

namespace Assets.ViewModel.Base.Controls.MainScene
{
    public class BuildingMenuContext : RefreshableContext
    {
        public readonly BoolProperty SavingIsPossible = new BoolProperty();
        public readonly BoolProperty DeletingIsPossible = new BoolProperty();
        public readonly BoolProperty FlippingIsPossible = new BoolProperty();
        public readonly BoolProperty CancelIsPossible = new BoolProperty(true);
        public readonly BoolProperty FlippingIsPossibleByActiveBuilding = new BoolProperty(true);
        public readonly BoolProperty FlippingIsPossibleByWizard = new BoolProperty(true);

        public BuildingMenuContext()
        {
        }

        protected override void Subscribe(UserReadContext user)
        {
            AppViewModel.SceneManager.MainSceneContext.Sector.SectorCanBeSaved.OnChange += () =>
            {
                SavingIsPossible.Set(AppViewModel.SceneManager.MainSceneContext.Sector.SectorCanBeSaved);
            };

            AppViewModel.SceneManager.MainSceneContext.Sector.ActiveBuildingCanBeDeleted.OnChange += () =>
            {
                DeletingIsPossible.Set(AppViewModel.SceneManager.MainSceneContext.Sector.ActiveBuildingCanBeDeleted);
            };

            AppViewModel.SceneManager.MainSceneContext.Sector.ActiveBuildingCanBeFlipped.OnChange += () =>
            {
                FlippingIsPossibleByActiveBuilding.Set(AppViewModel.SceneManager.MainSceneContext.Sector.ActiveBuildingCanBeFlipped);
                // Example: the active building becomes flippable while wizard mode is on; this
                // side is true and the wizard side is false, so FlippingIsPossible stays false.
                FlippingIsPossible.Set(FlippingIsPossibleByActiveBuilding.Value && FlippingIsPossibleByWizard.Value);
            };

            AppViewModel.SceneManager.MainSceneContext.Sector.WizardMode.OnChange += () =>
            {
                // Entering wizard mode disables both Cancel and flipping. Leaving it re-enables
                // Cancel and lets flipping depend on the active building alone.
                CancelIsPossible.Set(!AppViewModel.SceneManager.MainSceneContext.Sector.WizardMode);
                FlippingIsPossibleByWizard.Set(!AppViewModel.SceneManager.MainSceneContext.Sector.WizardMode);
                FlippingIsPossible.Set(FlippingIsPossibleByActiveBuilding.Value && FlippingIsPossibleByWizard.Value);
            };
        }

        public void OnSaveBuildingClick()
        {            
            // Each click handler re-checks its flag, so a click that arrives while the action is
            // disabled does nothing.
            if (SavingIsPossible)            
                AppViewModel.SceneManager.MainSceneContext.Sector.ApplySectorEditing();            
        }

        public void OnRotateBuildingClick()
        {
            if (FlippingIsPossible)            
                AppViewModel.SceneManager.MainSceneContext.Sector.FlipBuilding();
        }

        public void OnRemoveBuildingClick()
        {
            if (DeletingIsPossible)            
                AppViewModel.SceneManager.MainSceneContext.Sector.DeleteBuilding();            
        }

        public void OnCancelBuildingClick()
        {
            AppViewModel.SceneManager.MainSceneContext.Sector.CancelSectorEditing();
        }
    }
}
