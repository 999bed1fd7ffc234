/*
 * Lists the user's support tickets, filtered by ticket type, read/open status and a subject
 * search, then sorted for display. OnEnabled subscribes to ticket updates from KayakoSupport, to
 * the user's ticket updates and to both dropdowns, then builds the filters (OnInit) and then the
 * list (SetItems). OnDisabled removes those subscriptions. A user ticket update runs Initialize,
 * which initializes or refreshes support data. That path then calls Refresh, which rebuilds the
 * filters and updates the user's ticket read state.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Dependencies.Utility;
using Assets.Model.Base;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Gameplay;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Controls.DropDown;
using KayakoRestApi.Core.Tickets;

namespace Assets.ViewModel.Base.Forms.Faq
{
	public class SupportFormContext : RefreshableContext
	{
		/// <summary>
		/// The member order must match the order of the StatusFilters items, because SetItems casts
		/// the dropdown index straight to Status.
		/// </summary>
		public enum Status
		{
			All,
			Open,
			NotReaded
		}

		public readonly BoolProperty HaveTickets = new BoolProperty();

		public readonly BoolProperty HaveNoTicketsToMatch = new BoolProperty();

		public readonly DropDownMenuContext StatusFilters = new DropDownMenuContext();

		public readonly DropDownMenuContext TicketTypeFilters = new DropDownMenuContext();

		public readonly StringProperty SearchText = new StringProperty();

		public readonly Collection<SupportTicketListItem> Tickets = new Collection<SupportTicketListItem>();

		/// <summary>
		/// Maps each type dropdown index to a ticket type id. Index 0 means all types and maps to
		/// -1.
		/// </summary>
		private readonly Dictionary<int, int> _ticketTypes = new Dictionary<int, int>();

		protected override void OnEnabled()
		{
			AppViewModel.KayakoSupport.OnTicketsUpdated.Subscribe(DummyRefresh);
			StatusFilters.OnItemSelected += DummyRefresh;
			TicketTypeFilters.OnItemSelected += DummyRefresh;
			using (UserReadContext user = AppModel.ReadUser())
			{
				user.CommonData.OnTicketsUpdated.Subscribe(Initialize);
			}
			OnInit();
			DummyRefresh();
		}

		protected override void OnDisabled()
		{
			AppViewModel.KayakoSupport.OnTicketsUpdated.Unsubscribe(DummyRefresh);
			StatusFilters.OnItemSelected -= DummyRefresh;
			TicketTypeFilters.OnItemSelected -= DummyRefresh;
			// When AppModel.IsActive is false, the user subscription is not removed here.
			if (AppModel.IsActive)
			{
				using (UserReadContext user = AppModel.ReadUser())
				{
					user.CommonData.OnTicketsUpdated.Unsubscribe(Initialize);
				}
			}
		}

		public void Initialize()
		{
			if (!AppViewModel.KayakoSupport.IsInited)
			{
				AppViewModel.KayakoSupport.InitConversion(Refresh);
			}
			else
			{
				AppViewModel.KayakoSupport.RefreshTickets(Refresh);
			}
		}

		/// <summary>
		/// Rebuilds only the list and leaves the filters alone. Nothing happens until support is
		/// initialized.
		/// </summary>
		private void DummyRefresh()
		{
			if (AppViewModel.KayakoSupport.IsInited)
			{
				SetItems();
			}
		}

		private void Refresh()
		{
			if (AppViewModel.KayakoSupport.IsInited)
			{
				OnInit();
				using (UserReadContext user = AppModel.ReadUser())
				{
					user.CommonData.UpdateTicketsReadState();
				}
			}
		}

		private void OnInit()
		{
			if (AppViewModel.KayakoSupport.IsInited)
			{
				// The array has one slot more than there are ticket types, because slot 0 holds
				// the All entry. Example: types A (id 5) and B (id 9) give the titles [All, A, B]
				// and the map {0:-1, 1:5, 2:9}.
				string[] filterTitles = new string[AppViewModel.KayakoSupport.TicketTypes.Count + 1];
				_ticketTypes.Clear();
				HaveTickets.Set((AppViewModel.KayakoSupport.Tickets.Count > 0));
				filterTitles[0] = Localizer.Instance.Localize("forms-supportForm-filter-all");
				_ticketTypes.Add(0, -1);
				for (int i = 0; i < AppViewModel.KayakoSupport.TicketTypes.Count; i++)
				{
					filterTitles[i + 1] = AppViewModel.KayakoSupport.TicketTypes[i].Title;
					_ticketTypes.Add(i + 1, AppViewModel.KayakoSupport.TicketTypes[i].Id);
				}
				// Both dropdowns are reset to index 0 whenever OnInit runs, which drops any filter
				// the user had selected.
				TicketTypeFilters.Set(filterTitles.Select((string f) => new DropDownItemContext.DropdownItemState
				{
					SpriteName = string.Empty,
					Text = f
				}).ToList(), 0, false);
				// The status items receive localization keys as their text, while the type titles
				// are passed already localized.
				StatusFilters.Set(new string[3]
				{
					"forms-supportForm-filter-all",
					"forms-supportForm-filter-open",
					"forms-supportForm-filter-notRead"
				}.Select((string f) => new DropDownItemContext.DropdownItemState
				{
					SpriteName = string.Empty,
					Text = f
				}).ToList(), 0, true);
			}
		}

		private void SetItems()
		{
			List<Ticket> matchingTickets = new List<Ticket>();
			foreach (Ticket ticket in AppViewModel.KayakoSupport.Tickets)
			{
				int index = TicketTypeFilters.Index;
				// Index 0 accepts every ticket. Any other index keeps a ticket only if the index
				// is mapped and the ticket's TypeId matches the mapped id.
				if ((!_ticketTypes.ContainsKey(index) || ticket.TypeId != _ticketTypes[index]) && index != 0)
				{
					continue;
				}
				Status status = (Status)StatusFilters.Index;
				// Closed tickets pass only under All. Under Open, only read tickets pass, and
				// under NotReaded only unread ones.
				if ((status != Status.All && ((status != Status.Open || !ticket.IsRead) && (status != Status.NotReaded || ticket.IsRead))) || (status != Status.All && ticket.IsClosed))
				{
					continue;
				}
				if (!string.IsNullOrEmpty(SearchText))
				{
					// The search is a case-insensitive substring match on Subject only.
					if (ticket.Subject.IndexOf(SearchText, System.StringComparison.InvariantCultureIgnoreCase) != -1)
					{
						matchingTickets.Add(ticket);
					}
				}
				else
				{
					matchingTickets.Add(ticket);
				}
			}
			// Open tickets come before closed ones, and unread open tickets come before read ones.
			// Within each group the newest last post comes first, and a ticket with no post sorts
			// as oldest.
			List<Ticket> sortedTickets = matchingTickets.OrderBy((Ticket i) => i.IsClosed).ThenBy((Ticket i) => i.IsRead && !i.IsClosed)
				.ThenByDescending((Ticket i) => (i.LastPost == null) ? System.DateTime.MinValue : i.LastPost.DateTime)
				.ThenBy((Ticket i) => !i.IsRead)
				.ToList();
			Tickets.Set(sortedTickets);
			// This flag is true only when the filters hide every ticket while some tickets do
			// exist, which tells it apart from having no tickets at all.
			HaveNoTicketsToMatch.Set(!AotFixes.AotAny(Tickets) && AotFixes.AotAny(AppViewModel.KayakoSupport.Tickets));
			HaveTickets.Set((AppViewModel.KayakoSupport.Tickets.Count > 0));
		}

		public void CreateTicket()
		{
			if (AppViewModel.KayakoSupport.IsInited)
			{
				AppViewModel.Forms.Open(FormType.SupportsTicketForm, null);
			}
		}

		public void Search()
		{
			if (AppViewModel.KayakoSupport.IsInited)
			{
				SetItems();
			}
		}
	}
}
