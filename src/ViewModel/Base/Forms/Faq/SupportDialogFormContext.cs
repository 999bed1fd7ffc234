/*
 * Shows the post thread of one support ticket, held as the form state, and sends replies. While
 * the form is enabled, it listens to KayakoSupport post and attachment events and rebuilds Posts
 * from the cached posts of the current ticket. Enabling the form also marks the ticket as read for
 * the user. Every subscription made in OnEnabled is removed in OnDisabled, which also empties
 * Posts.
 */
using Assets.Model.Base;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Users.Data;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Popups;
using KayakoRestApi.Core.Tickets;

namespace Assets.ViewModel.Base.Forms.Faq
{
	public class SupportDialogFormContext : FormContext<Ticket>
	{
		public readonly StringProperty Message = new StringProperty();

		public readonly BoolProperty ShowAttach = new BoolProperty();

		public readonly BoolProperty IsTicketClosed = new BoolProperty();

		/// <summary>
		/// Acts as a counter that only increases. Each increment signals a scroll reset to whatever
		/// binds to it.
		/// </summary>
		public readonly IntProperty MessageSentResetScrollRevision = new IntProperty();

		public readonly Collection<SupportDialogListItem> Posts = new Collection<SupportDialogListItem>();

		protected override void Initialize(UserReadContext user)
		{
			CanGoBack.Set(true);
		}

		protected override void OnEnabled()
		{
			Message.Set(string.Empty);
			// The thread is first filled from posts already cached, before any event arrives.
			RefreshPosts(base.CurrentState.Id);
			IsTicketClosed.Set(base.CurrentState.IsClosed);
			ShowAttach.Set(false);
			AppViewModel.KayakoSupport.OnPostsUpdated.Subscribe(RefreshPosts);
			AppViewModel.KayakoSupport.OnAttachmentUpdated.Subscribe(AttachmentRefresh);
			// The read mark goes through an editable user context, which the using block disposes
			// right after the change.
			using (UserEditContext user = AppModel.EditUser())
			{
				user.CommonData.MarkAsReadTicket(base.CurrentState);
			}
			InitScrollReset();
		}

		protected override void OnDisabled()
		{
			AppViewModel.KayakoSupport.OnPostsUpdated.Unsubscribe(RefreshPosts);
			AppViewModel.KayakoSupport.OnAttachmentUpdated.Unsubscribe(AttachmentRefresh);
			Posts.Clear();
		}

		protected override void OnStateChanged()
		{
			if (base.CurrentState != null)
			{
				RefreshPosts(base.CurrentState.Id);
				// TryLoadPosts is called after the cached posts are shown, so the thread appears
				// at once and is refreshed again through OnPostsUpdated.
				AppViewModel.KayakoSupport.TryLoadPosts(base.CurrentState);
			}
		}

		private void RefreshPosts(int id)
		{
			// OnPostsUpdated reports a ticket id, so updates for any other ticket are ignored.
			// Example: with ticket 12 open, an event for 15 changes nothing.
			if (base.CurrentState != null && base.CurrentState.Id == id)
			{
				System.Collections.Generic.List<TicketPost> postsByTicketId = AppViewModel.KayakoSupport.GetPostsByTicketId(id);
				// A null cache result leaves the current Posts untouched instead of emptying them.
				if (postsByTicketId != null)
				{
					Posts.Set(postsByTicketId);
				}
			}
		}

		private void AttachmentRefresh()
		{
			ShowAttach.Set(AppViewModel.KayakoSupport.HasAttachemt);
			InitScrollReset();
		}

		private void InitScrollReset()
		{
			MessageSentResetScrollRevision.Set(MessageSentResetScrollRevision.Value + 1);
		}

		public void OnSend()
		{
			// The message is trimmed before the check, so a message of only spaces counts as empty
			// and triggers the notification.
			Message.Set(Message.Value.Trim());
			if (string.IsNullOrEmpty(Message))
			{
				AppModel.Notifications.Push("forms-supportTicketsManagerForm-cantCreateNewPost", NotificationGroupId.None);
			}
			else
			{
				AppViewModel.KayakoSupport.AddPost(base.CurrentState.Id, Message);
				Message.Set(string.Empty);
			}
		}

		public void OnChooseImage()
		{
			// ChooseAttachment receives a delegate that, whenever it is invoked, shows a localized
			// message box with an OK button.
			AppViewModel.KayakoSupport.ChooseAttachment(delegate
			{
				AppViewModel.Dialogs.OpenMessageBox(Localizer.Instance.Localize("forms-settings-profile-googlePlayServiceNotGranted"), DialogResult.Ok);
			});
		}

		public void OnAttachClick()
		{
			AppViewModel.KayakoSupport.ClearAttachment();
		}
	}
}
