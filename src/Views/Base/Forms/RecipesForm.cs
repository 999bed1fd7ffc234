/*
 * Form view for RecipesFormContext whose Type getter always returns FormType.RecipesForm.
 */
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Forms.Hero;
using Assets.Views.Base.Common;

namespace Assets.Views.Base.Forms
{
  public class RecipesForm : Form<RecipesFormContext>
  {
    public override FormType Type 
    { 
      get 
      { 
        return FormType.RecipesForm;
      } 
    }
  }
}
