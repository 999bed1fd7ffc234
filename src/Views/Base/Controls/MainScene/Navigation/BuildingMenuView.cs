/*
 * Binds a BuildingMenuContext through BaseView and adds no behavior of its own.
 */
using Assets.ViewModel.Base.Controls.MainScene;
using Assets.Views.Base.Common;

namespace Assets.Views.Base.Controls.MainScene.Navigation
{
    public class BuildingMenuView : BaseView<BuildingMenuContext>
    {
    }
}
