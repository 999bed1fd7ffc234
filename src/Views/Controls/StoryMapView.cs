/*
 * Declares an empty story map view type that adds nothing to BaseView.
 */
using Assets.Views.Common.Binding.Core;
using Assets.Views.Base.Common;

namespace Assets.Views.Controls
{
    public class StoryMapView : BaseView
    {
    }
}
