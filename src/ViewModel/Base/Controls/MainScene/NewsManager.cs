/*
 * Chooses at most one global message to open in the news details form, and only while the app is
 * active. A message whose start time is at or after the user's previous sign-in wins first.
 * Otherwise, on a first sign-in or the first sign-in of a new calendar day, the first unread
 * message is shown. The form then pages through unread messages only.
 */
using System.Linq;

using Assets.Model.Base;
using Assets.Model.Base.Gameplay;

using Assets.ViewModel.Base.Forms.Mail;

namespace Assets.ViewModel.Base.Controls.MainScene {
    public class NewsManager {
        public void Init() {
            if (!AppModel.IsActive) return;

            using (var user = AppModel.ReadUserOrUseCurrent()) {
                var messages = user.Messages.GlobalMessages;
                if (messages == null) return;

                var message = messages.FirstOrDefault(
                    globalMessage => user.Experience.PrevSignInTime != null
                    && globalMessage.FromTime != null
                    && user.Experience.PrevSignInTime.Value <= globalMessage.FromTime.Value);
                if (message != null) {
                    OpenNewsDetailsForm(message);
                    return;
                }

                message = messages.FirstOrDefault(globalMessage => !user.Messages.IsRead(globalMessage));
                // Only the date parts are compared, so an earlier sign-in on the same day
                // suppresses the unread reminder; a null previous sign-in counts as a new day.
                var isNewDay = user.Experience.PrevSignInTime == null
                    || user.Experience.PrevSignInTime.Value.Date != user.Normalization.Time.Date;
                if (isNewDay && message != null) {
                    OpenNewsDetailsForm(message);
                }
            }
        }

        void OpenNewsDetailsForm(Model.Base.Gameplay.Messages.Data.GlobalMessage message)
        {
            AppViewModel.Forms.Open(
                FormType.NewsDetailsForm,
                new NewsDetailsFormContext.State() { Message = message, LeafThroughUnreadOnly = true });
        }
    }
}
