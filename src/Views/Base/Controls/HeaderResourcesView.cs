/*
 * View bound to HeaderResourcesContext, adding nothing beyond BaseView.
 */
using Assets.ViewModel.Base.Controls;
using Assets.Views.Base.Common;

namespace Assets.Views.Base.Controls {

	public class HeaderResourcesView : BaseView<HeaderResourcesContext> {
    }

}
