/*
 * Turns one ticket post into a chat row with its time, its text and flags for administrator
 * authorship and attachments. It can download the post's attachment or open a coordinates popup
 * from the message text.
 */
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Common.Misc;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Common.Misc;
using Assets.ViewModel.Base.Popups;
using KayakoRestApi.Core.Tickets;

namespace Assets.ViewModel.Base.Forms.Faq
{
	public class SupportDialogListItem : SimpleContext, ISettableContext<TicketPost>
	{
		private TicketPost _post;

		public readonly BoolProperty HasAttachments = new BoolProperty();

		public readonly BoolProperty IsNpcMessage = new BoolProperty();

		public readonly StringProperty MessageTime = new StringProperty();

		public readonly StringProperty MessageText = new StringProperty();

		public SupportDialogListItem()
		{
		}

		public void Set(TicketPost post)
		{
			// A null post is ignored, so the row keeps its earlier values and its earlier _post.
			if (post != null)
			{
				_post = post;
				IsNpcMessage.Set(post.IsAdministrator);
				MessageTime.Set(Localizer.GetLocalDateTimeString(post.DateTime));
				// The stored text has already passed through MakeCoordsLinks, and OnUrlClick later
				// hands that processed text on.
				MessageText.Set(StringUtils.MakeCoordsLinks(post.Contents));
				HasAttachments.Set(post.HasAttachments);
			}
		}

		public void OnAttachClick()
		{
			if (_post != null && _post.HasAttachments)
			{
				// Only the last attachment in the list is loaded. Example: with three attachments,
				// index 2 is used.
				TicketAttachment ticketAttachment = _post.Attachments[_post.Attachments.Count - 1];
				AppViewModel.KayakoSupport.LoadAttachment(ticketAttachment.Id, ticketAttachment.TicketPostId, ticketAttachment.TicketId, delegate
				{
					AppViewModel.Dialogs.OpenMessageBox(Localizer.Instance.Localize("forms-settings-profile-googlePlayServiceNotGranted"), DialogResult.Ok);
				});
			}
		}

		public void OnClick()
		{
			// A plain click forwards a null url, so the popup gets only the message text.
			OnUrlClick(null);
		}

		public void OnUrlClick(object url)
		{
			// The url is cast with as, so a non-string argument arrives as null.
			UrlHelper.OpenPopupWithCoordsUrl(MessageText.Value, url as string);
		}
	}
}
