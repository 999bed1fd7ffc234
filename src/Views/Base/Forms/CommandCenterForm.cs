/*
 * Presents CommandCenterContext as a form identified by FormType.CommandCenterForm through the
 * Type override.
 */
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Forms.CommandCenter;
using Assets.Views.Base.Common;

namespace Assets.Views.Base.Forms
{
  public class CommandCenterForm : Form<CommandCenterContext>
  {
    public override FormType Type { get { return FormType.CommandCenterForm; } }
  }
}
