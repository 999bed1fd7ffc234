using Assets.Model.Base.Common.Misc;
using Assets.Model.Base.Gameplay;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Controls.MainScene.Map;

namespace Assets.ViewModel.Base.Controls.UIScene
{
    /// <summary>
    /// Top panel of the global map: the resource header and the user's own map position.
    /// </summary>
    public class MapTopPanelContext : RefreshableContext
    {
        public readonly HeaderResourcesContext Resources = new HeaderResourcesContext();
        public readonly StringProperty UserPosition = new StringProperty();

        protected override void Refresh(UserReadContext user)
        {
            UserPosition.Set(user.MapPos != null ? LocationsHelper.GetMapPosString(new MapPosStruct(user.MapPos, 0)) : string.Empty);
        }
    }
}
