/*
 * Forces its ActionPanelContext to update once the panel's appearance tween reports that it has
 * finished.
 */
using Assets.ViewModel.Base.Controls.MainScene.ActionPanel;
using Assets.Views.Base.Common;

namespace Assets.Views.Base.Controls.MainScene.Navigation
{
    public class ActionPanelView : BaseView<ActionPanelContext>
    {
        public void OnTweenApearanceFinish()
        {
            Context.ForceUpdate();
        }
    }
}
