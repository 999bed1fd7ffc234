/*
 * A BaseView typed to MapPosContext that adds nothing of its own.
 */
using Assets.ViewModel.Base.Controls;
using Assets.Views.Base.Common;

namespace Assets.Views.Base.Controls
{
    public class MapPosView : BaseView<MapPosContext>
    {
    }
}
