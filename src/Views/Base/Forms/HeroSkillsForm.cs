/*
 * Form view over HeroSkillsContext whose Type property returns the constant
 * FormType.HeroSkillsForm.
 */
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Forms.Hero;
using Assets.Views.Base.Common;
using JetBrains.Annotations;

namespace Assets.Views.Base.Forms
{
  public class HeroSkillsForm : Form<HeroSkillsContext>
  {
    public override FormType Type { get { return FormType.HeroSkillsForm; } }
  }
}
