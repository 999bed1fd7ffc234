/*
 * View bound to HeaderResourcesContext through the generic BaseView, declaring no members of its
 * own.
 */
using Assets.ViewModel.Base.Controls;
using Assets.Views.Base.Common;

namespace Assets.Views.TDR
{
  public class ResourceControlView : BaseView<HeaderResourcesContext>
  {
  }
}
