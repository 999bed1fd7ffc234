/*
 * Connects RecipeCraftingFormContext to a form view; its only declared member, Type, returns
 * FormType.RecipeCraftingForm.
 */
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Forms.Hero;
using Assets.Views.Base.Common;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Views.Base.Forms
{
  public class RecipeCraftingForm : Form<RecipeCraftingFormContext>
  {
    public override FormType Type { get { return FormType.RecipeCraftingForm; } }
  }
}
