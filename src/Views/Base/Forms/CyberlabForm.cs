/*
 * Binds CyberlabContext to the generic form base and reports FormType.CyberlabForm from its
 * read-only Type property.
 */
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Forms.Cyberlab;
using Assets.Views.Base.Common;

namespace Assets.Views.Base.Forms
{
  public class CyberlabForm : Form<CyberlabContext>
  {
    #region [Properties]

    public override FormType Type { get { return FormType.CyberlabForm; } }

    #endregion
  }
}
