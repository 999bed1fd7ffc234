/*
 * Shows one global news message in the news list. Set stores the message. Refresh copies its
 * header, text, image path and date into the bound properties, and marks the item new when the
 * user has not read it. The details callback opens the news details form for that message.
 */
using Assets.Model.Base.Gameplay.Messages.Data;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using AppModel = Assets.Model.Base.AppModel;

namespace Assets.ViewModel.Base.Forms.Mail
{
    public class MailNewsItemContext : RefreshableContext, ISettableContext<GlobalMessage>
    {
        private GlobalMessage _globalMessage;

        public readonly StringProperty NewsTitle = new StringProperty();
        public readonly StringProperty Description = new StringProperty();
        public readonly StringProperty NewsPictureUrl = new StringProperty();
        public readonly StringProperty NewsDateText = new StringProperty();
        public readonly BoolProperty IsNewMessage = new BoolProperty();

        public MailNewsItemContext()
        {
        }

        public void Set(GlobalMessage data)
        {
            _globalMessage = data;
        }

        protected override void Refresh(Model.Base.Gameplay.UserReadContext user)
        {
            // Until Set has been called there is nothing to show, so the properties keep their
            // previous values.
            if (_globalMessage == null)
            {
                return;
            }
            
            NewsTitle.Set(_globalMessage.Header);
            Description.Set(_globalMessage.Text);
            NewsPictureUrl.Set(_globalMessage.PathToImage);
            // A message without FromTime shows an empty date.
            NewsDateText.Set(_globalMessage.FromTime != null
                ? Model.Base.Common.Localization.Localizer.GetLocalDateString(_globalMessage.FromTime.Value)
                : string.Empty);
            IsNewMessage.Set(!user.Messages.IsRead(_globalMessage));
        }

        public void OnShowDetailsCallback()
        {
            // The details form is opened without LeafThroughUnreadOnly, so its default false
            // applies and next and previous move through all messages.
            AppViewModel.Forms.Open(FormType.NewsDetailsForm, new NewsDetailsFormContext.State { Message = _globalMessage });
        }
    }
}
