/*
 * Holds one ticket type's id and title. A click opens the create-ticket form with that id as its
 * Type.
 */
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using KayakoRestApi.Core.Tickets;

namespace Assets.ViewModel.Base.Forms.Faq
{
	public class TicketTypeContext : SimpleContext, ISettableContext<TicketType>
	{
		private int _typeId;

		public readonly StringProperty Title = new StringProperty();

		public void Set(TicketType ticket)
		{
			_typeId = ticket.Id;
			Title.Set(ticket.Title);
		}

		public void OnClick()
		{
			AppViewModel.Forms.Open(FormType.SupportCreateTicketForm, new SupportCreateTicketContext.State
			{
				Type = _typeId
			});
		}
	}
}
