/*
 * Collects a subject and a description for a new support ticket of the type chosen on the previous
 * form. It submits the ticket through KayakoSupport and then navigates back.
 */
using Assets.Model.Base;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Users.Data;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;

namespace Assets.ViewModel.Base.Forms.Faq
{
	public class SupportCreateTicketContext : FormContext<SupportCreateTicketContext.State>
	{
		public class State
		{
			public int Type;
		}

		public readonly StringProperty Theme = new StringProperty();

		public readonly StringProperty Description = new StringProperty();

		protected override void Initialize(UserReadContext user)
		{
			CanGoBack.Set(true);
			// Passing a null callback starts support initialization without waiting for it to
			// finish.
			if (!AppViewModel.KayakoSupport.IsInited)
			{
				AppViewModel.KayakoSupport.InitConversion(null);
			}
		}

		protected override void OnEnabled()
		{
			// Both fields are cleared each time the form is enabled, so text from an earlier visit
			// never reappears.
			Description.Set(string.Empty);
			Theme.Set(string.Empty);
		}

		public void OnSend()
		{
			// Both fields must be non-empty. Otherwise no ticket is created, a notification is
			// pushed and the form stays open.
			if (!string.IsNullOrEmpty(Description) && !string.IsNullOrEmpty(Theme))
			{
				AppViewModel.KayakoSupport.CreateTicket(Theme, Description, base.CurrentState.Type);
				// The navigation calls run only after CreateTicket has been issued.
				AppViewModel.Forms.RemovePrevious();
				AppViewModel.Forms.OpenPrevious();
			}
			else
			{
				AppModel.Notifications.Push("forms-supportTicketsManagerForm-cantCreateNewTicket", NotificationGroupId.None);
			}
		}
	}
}
