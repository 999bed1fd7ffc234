/*
 * Drives the map scene's view model: it owns the trigger manager and global map contexts, enables
 * and disables the "GlobalMap" and "Sector" child contexts, and keeps the shared forms background
 * in step with the global map state. While enabled it listens to form state changes and to the
 * forms chain flag so it can log analytics screens, and to global map mode changes so it can swap
 * the background. OnDisabled removes the same three handlers and restores the plain "background".
 */
namespace Assets.ViewModel.Base.Controls.MapScene {
    using Common;
    using Common.Contextes;
    using Common.Contextes.Core;
    using Common.Navigation;
    using MainScene;
    using MainScene.Map;
    using Model.Base;

    public class MapSceneContext : RefreshableContext {
        private const string GlobalMapFormName = "GlobalMap";

        /// <summary>
        /// Children are registered by name, and the first name reuses GlobalMapFormName, so
        /// analytics and the child list share one string.
        /// </summary>
        private readonly ContextChildren _children;

        public readonly TriggerManagerContext TriggerManager = new TriggerManagerContext();

        public readonly GlobalMapContext GlobalMap = new GlobalMapContext();

        public MapSceneContext() {
            this._children = new ContextChildren(this, new[] { GlobalMapFormName, "Sector" });
        }

        /// <summary>
        /// Runs on every change of the chain flag but logs only when the flag turns false, so
        /// closing the last form chain records the GlobalMap screen.
        /// </summary>
        private static void CheckChainChanges() {
            if (!AppViewModel.Forms.FormsChainOpened.Value) {
                AppModel.Analytics.LogScreen(GlobalMapFormName);
            }
        }

        private static void CheckOpenedForm(IFormState state) {
            if ((state != null) && (state.VisualCondition == FormVisualCondition.Opened)) {
                FormsAnalytics.LogScreen(AppModel.Analytics, state.Type, state.CurrentContextState);
            }
        }

        protected override void EnableChildren() {
            this._children.Enable();
        }

        protected override void DisableChildren() {
            this._children.Disable();
        }

        protected override void OnEnabled() {
            AppViewModel.Forms.OnFormStateChanged += CheckOpenedForm;
            AppViewModel.Forms.FormsChainOpened.OnChange += CheckChainChanges;
            this.GlobalMap.GlobalMapMode.OnChange += this.GlobalMapModeOnChange;
            this.SetBackground();
        }

        protected override void OnDisabled() {
            AppViewModel.Forms.OnFormStateChanged -= CheckOpenedForm;
            AppViewModel.Forms.FormsChainOpened.OnChange -= CheckChainChanges;
            this.GlobalMap.GlobalMapMode.OnChange -= this.GlobalMapModeOnChange;
            AppViewModel.Forms.SetBackground("background");
        }

        private void GlobalMapModeOnChange() {
            this.SetBackground();
        }

        /// <summary>
        /// Switches on GlobalMapState even though GlobalMapMode changes trigger it; any state other
        /// than Normal and Towers leaves the current background unchanged.
        /// </summary>
        private void SetBackground() {
            switch (this.GlobalMap.GlobalMapState) {
                case GlobalMapContext.GlobalMapStates.Normal:
                    AppViewModel.Forms.SetBackground("background_map_normal");
                    break;
                case GlobalMapContext.GlobalMapStates.Towers:
                    AppViewModel.Forms.SetBackground("background_towers");
                    break;
            }
        }
    }
}
