/*
 * Presents SupportSelectionGroupContext under FormType.SupportsTicketForm, so that form type opens
 * this support tickets view.
 */
using System;
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Common.Navigation;
using Assets.ViewModel.Base.Forms.Faq;
using Assets.Views.Base.Common;

namespace Assets.Views.Base.Forms
{
    public class SupportTicketsForm : Form<SupportSelectionGroupContext>
    {
        public override FormType Type
        {
            get { return FormType.SupportsTicketForm; }
        }
    }
}
