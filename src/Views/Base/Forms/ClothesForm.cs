/*
 * Form typed to ClothesFormContext; reading Type always gives FormType.ClothesForm, and no other
 * members are declared.
 */
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Forms.Hero;
using Assets.Views.Base.Common;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Views.Base.Forms
{
  public class ClothesForm : Form<ClothesFormContext>
  {
    public override FormType Type { get { return FormType.ClothesForm; } }
  }
}
