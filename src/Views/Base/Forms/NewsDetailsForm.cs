/*
 * Form over NewsDetailsFormContext, identified by FormType.NewsDetailsForm through the Type
 * getter.
 */
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Forms.Mail;
using Assets.Views.Base.Common;

namespace Assets.Views.Base.Forms
{
  public class NewsDetailsForm : Form<NewsDetailsFormContext>
  {
    public override FormType Type { get { return FormType.NewsDetailsForm; } }
  }
}
