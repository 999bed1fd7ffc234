/*
 * Layer that creates wonder element views for wonder location contexts.
 */
using Assets.ViewModel.Base.Controls.MainScene.Map;


namespace Assets.Views.Base.GlobalMap
{
    public class GlobalMapWonderLayer : GlobalMapLayer<GlobalMapWonderElementView, GlobalMapWonderLocationContext>
    {
        
    }
}
