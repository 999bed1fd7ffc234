/*
 * Binds BunkerContext to the generic form base and reports FormType.BunkerForm from the read-only
 * Type property.
 */
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Forms.Bunker;
using Assets.Views.Base.Common;
using JetBrains.Annotations;

namespace Assets.Views.Forms
{
  public class BunkerForm : Form<BunkerContext>
  {
    #region Properties

    public override FormType Type { get { return FormType.BunkerForm; } }

    #endregion
  }
}
