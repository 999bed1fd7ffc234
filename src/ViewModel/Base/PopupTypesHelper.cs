
/*
 * Lists the popup types that belong to the global map's sector and emitter menus.
 */
namespace Assets.ViewModel.Base
{
    public static class PopupTypesHelper
    {
        public static readonly PopupType[] GlobalMapPopupTypes =
        {
            PopupType.GlobalMapSectorMenuPopup,
            PopupType.GlobalMapEmitterMenuPopup
        };
    }
}
