/*
 * Connects HeroChangeEquipmentContext to a form view and fixes its identifier at
 * FormType.HeroChangeEquipmentForm via the Type override.
 */
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Forms.Hero;
using Assets.Views.Base.Common;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Views.Base.Forms
{
  public class HeroChangeEquipmentForm : Form<HeroChangeEquipmentContext>
  {
    public override FormType Type { get { return FormType.HeroChangeEquipmentForm; } }
  }
}
