/*
 * Ties the support ticket creation screen to SupportCreateTicketContext and identifies it as
 * FormType.SupportCreateTicketForm.
 */
using System;
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Common.Navigation;
using Assets.ViewModel.Base.Forms.Faq;
using Assets.Views.Base.Common;

namespace Assets.Views.Base.Forms
{
    public class SupportCreateTicketForm : Form<SupportCreateTicketContext>
    {
        public override FormType Type
        {
            get { return FormType.SupportCreateTicketForm; }
        }
    }
}
