/*
 * Global map view used for navigation; it adds nothing to its base.
 */
using Assets.Views.Base.Controls.MainScene.Map;

namespace Assets.Views.Base.Controls.MainScene.Navigation
{
    public class GlobalMapNavigationView : GlobalMapBaseView
    {
    }
}
