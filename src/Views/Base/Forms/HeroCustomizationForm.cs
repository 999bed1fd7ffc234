/*
 * Form typed to HeroCustomizationContext; reading Type always yields
 * FormType.HeroCustomizationForm, its only declared behaviour.
 */
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Forms.Hero;
using Assets.Views.Base.Common;
using JetBrains.Annotations;

namespace Assets.Views.Base.Forms
{
  public class HeroCustomizationForm : Form<HeroCustomizationContext>
  {
    public override FormType Type { get { return FormType.HeroCustomizationForm; } }
  }
}
