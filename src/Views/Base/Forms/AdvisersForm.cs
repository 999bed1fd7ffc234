/*
 * Form view typed to AdvisersContext that identifies itself by returning FormType.AdvisersForm
 * from Type.
 */
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Forms.Advisers;
using Assets.Views.Base.Common;
using UnityEngine;

namespace Assets.Views.Base.Forms
{
  public class AdvisersForm : Form<AdvisersContext>
  {
    #region [Properties]

    public override FormType Type { get { return FormType.AdvisersForm; } }

    #endregion
  }
}
