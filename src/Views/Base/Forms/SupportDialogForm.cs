using System;
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Common.Navigation;
using Assets.ViewModel.Base.Forms.Faq;
using Assets.Views.Base.Common;
#if KAYAKO
using KayakoRestApi;
using Assets.ViewModel.Project.Forms.Faq;
#endif

namespace Assets.Views.Base.Forms
{
    public class SupportDialogForm : Form<SupportDialogFormContext>
    {
        public override FormType Type
        {
            get { return FormType.SupportDialogForm; }
        }
    }
}
