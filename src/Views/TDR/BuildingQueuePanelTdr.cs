/*
 * Binds a view to ActionPanelBuildContext, adding no members to the generic BaseView.
 */
using Assets.ViewModel.Base.Controls.ActionPanel;
using Assets.Views.Base.Common;

namespace Assets.Views.TDR
{
  public class BuildingQueuePanelTdr : BaseView<ActionPanelBuildContext>
  {

  }
}
