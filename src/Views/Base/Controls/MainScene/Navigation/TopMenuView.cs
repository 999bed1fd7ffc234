/*
 * View bound to TopMenuContext through the generic base view; it adds no members.
 */
using Assets.ViewModel.Base.Controls.MainScene;
using Assets.Views.Base.Common;

namespace Assets.Views.Base.Controls.MainScene.Navigation
{
    public class TopMenuView : BaseView<TopMenuContext>
    {
    }
}
