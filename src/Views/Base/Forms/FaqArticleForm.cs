using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Forms.Faq;
using Assets.Views.Base.Common;

namespace Assets.Views.Base.Forms
{
    /// <summary>
    /// Form bound to FaqArticleFormContext, shown by its form type.
    /// </summary>
    public class FaqArticleForm : Form<FaqArticleFormContext>
    {
        public override FormType Type
        {
            get { return FormType.FaqArticleForm; }
        }
    }
}
