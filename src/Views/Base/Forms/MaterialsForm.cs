/*
 * Couples MaterialsFormContext with a form view whose read-only Type yields
 * FormType.MaterialsForm.
 */
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Forms.Hero;
using Assets.Views.Base.Common;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Views.Base.Forms
{
  public class MaterialsForm : Form<MaterialsFormContext>
  {
    public override FormType Type { get { return FormType.MaterialsForm; } }
  }
}
