/*
 * Presents HeroContext through the generic form base and identifies itself as FormType.HeroForm.
 */
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Forms.Hero;
using Assets.Views.Base.Common;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Views.Base.Forms
{
  public class HeroForm : Form<HeroContext>
  {
    public override FormType Type { get { return FormType.HeroForm; } }
  }
}
