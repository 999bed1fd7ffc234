/*
 * Turns one ticket into a list row with its title, last-post text, date and a state index.
 * Clicking the row opens the dialog form for that ticket.
 */
using Assets.Model.Base.Common.Localization;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using KayakoRestApi.Core.Tickets;

namespace Assets.ViewModel.Base.Forms.Faq
{
	public class SupportTicketListItem : SimpleContext, ISettableContext<Ticket>
	{
		public enum State
		{
			New,
			Closed,
			Regular
		}

		private int _type;

		private Ticket _ticket;

		public readonly StringProperty Title = new StringProperty();

		public readonly StringProperty Date = new StringProperty();

		public readonly StringProperty Message = new StringProperty();

		public readonly IntProperty StateIndex = new IntProperty();

		public void Set(Ticket ticket)
		{
			_ticket = ticket;
			// A ticket without a last post shows empty text.
			Message.Set((_ticket.LastPost == null) ? string.Empty : _ticket.LastPost.Contents);
			if (ticket.IsClosed)
			{
				// The state index values follow the State enum: 1 is Closed, 0 is New (unread) and
				// 2 is Regular (read).
				StateIndex.Set(1);
				// A closed ticket shows a localized resolved title in place of its subject, and
				// this branch does not set Date.
				Title.Set(Localizer.Instance.Localize("forms-kayakoSupportItem-problemResolved"));
			}
			else
			{
				// The date and time of the last post are joined with one space, for example "date
				// time".
				Date.Set((_ticket.LastPost == null) ? string.Empty : string.Format("{0} {1}", Localizer.GetLocalDateString(_ticket.LastPost.DateTime), Localizer.GetLocalTimeString(_ticket.LastPost.DateTime)));
				StateIndex.Set(ticket.IsRead ? 2 : 0);
				Title.Set(_ticket.Subject);
			}
		}

		public void OnClick()
		{
			AppViewModel.Forms.Open(FormType.SupportDialogForm, _ticket);
		}
	}
}
