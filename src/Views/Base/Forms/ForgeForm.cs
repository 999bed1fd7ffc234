/*
 * Form over ForgeFormContext whose single declared member, the Type property, returns the constant
 * FormType.ForgeForm.
 */
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Forms.Hero;
using Assets.Views.Base.Common;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Views.Base.Forms
{
  public class ForgeForm : Form<ForgeFormContext>
  {
    #region [Properties]

    public override FormType Type { get { return FormType.ForgeForm; } }

    #endregion
  }
}
