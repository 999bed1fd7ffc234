using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Forms.Faq;
using Assets.Views.Base.Common;

namespace Assets.Views.Base.Forms
{
    /// <summary>
    /// Form bound to FaqFormContext, shown by its form type.
    /// </summary>
    public class FaqForm : Form<FaqFormContext>
    {
        public override FormType Type
        {
            get { return FormType.FaqForm; }
        }
    }
}
