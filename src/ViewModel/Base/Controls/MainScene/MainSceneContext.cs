/*
 * Root context of the main scene. It owns the Sector and CrossPromo contexts that other contexts
 * reach through AppViewModel.SceneManager, and it enables or disables the GlobalMap and Sector
 * child contexts along with itself. While enabled, it listens to form events for analytics: each
 * form that reaches the Opened state is logged as a screen, and when FormsChainOpened changes to
 * false the Sector screen is logged. Enabling also sets the scene background.
 */
using Assets.Model.Base;
using Assets.Model.Base.Common;
using Assets.ViewModel.Base.Common;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Common.Navigation;
using Assets.ViewModel.Base.Controls.MainScene.Sector;
using Assets.Views.Base;

namespace Assets.ViewModel.Base.Controls.MainScene
{
    public class MainSceneContext : RefreshableContext
    {
#region Fields

        private const string SectorFormName = "Sector";

        private readonly ContextChildren _children;

#endregion

#region Properties

        public readonly SectorContext Sector = new SectorContext();
        public readonly CrossPromoManagerContext CrossPromo = new CrossPromoManagerContext();

#endregion

#region Constructors

        public MainSceneContext()
        {
            _children = new ContextChildren(this, new[] { "GlobalMap", SectorFormName });
        }

#endregion

#region Logic

        private static void CheckChainChanges()
        {
            // Runs on every change of FormsChainOpened but logs only when the value is false after
            // the change, that is, when no form chain is open.
            if (!AppViewModel.Forms.FormsChainOpened)
                AppModel.Analytics.LogScreen(SectorFormName);
        }

        private static void CheckOpenedForm(IFormState state)
        {
            if (state != null && state.VisualCondition == FormVisualCondition.Opened)
                FormsAnalytics.LogScreen(AppModel.Analytics, state.Type, state.CurrentContextState);
        }

        private static void SetBackground()
        {
            AppViewModel.Forms.SetBackground("background");
        }

#endregion

#region Context implementations

        protected override void EnableChildren()
        {
            _children.Enable();
        }

        protected override void DisableChildren()
        {
            _children.Disable();
        }

        protected override void OnEnabled()
        {
            AppViewModel.Forms.OnFormStateChanged += CheckOpenedForm;
            AppViewModel.Forms.FormsChainOpened.OnChange += CheckChainChanges;            
            SetBackground();
        }

        protected override void OnDisabled()
        {
            // Mirrors OnEnabled, so a context that is enabled again does not receive each event
            // twice.
            AppViewModel.Forms.OnFormStateChanged -= CheckOpenedForm;
            AppViewModel.Forms.FormsChainOpened.OnChange -= CheckChainChanges;
        }

#endregion
    }
}
