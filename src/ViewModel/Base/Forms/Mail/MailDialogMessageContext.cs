/*
 * Builds the view model for one message in a mail dialog. The constructor copies the message's
 * rating ids, sets colour and time, and then shows either a chat-ban notice or the normal text
 * with coordinate links. SetNewDay, called separately, shows a date label taken from the message
 * time. Clicks on the text or on a link pass the raw message text to the url helper. The ratings
 * button opens the global mission rating form with the ids stored at construction.
 */
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Common.Misc;
using Assets.Model.Base.Gameplay.Messages.Data;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Common.Misc;
using Assets.ViewModel.Base.Forms.Embassy.Emblem;
using Assets.ViewModel.Base.Forms.GlobalMission;
using UrlHelper = Assets.ViewModel.Base.Common.Misc.UrlHelper;
using AppModel = Assets.Model.Base.AppModel;

namespace Assets.ViewModel.Base.Forms.Mail
{
    public class MailDialogMessageContext : SimpleContext
    {
        /// <summary>
        /// Null when the parameterless constructor is used; OnUrlClick checks for that before
        /// reading the body.
        /// </summary>
        private readonly Message _currentMessage;

        private int? _questPrototypeId;
        private int? _globalMissionLeagueId;
        private int? _globalMissionLeagueUiId;
        private bool? _isAllianceGlobalMission;

        public readonly StringProperty MessageText = new StringProperty();
        public readonly StringProperty TimeText = new StringProperty();
        public readonly BoolProperty IsMyMessage = new BoolProperty();
        public readonly IntProperty ColorIndex = new IntProperty();
        public readonly AllianceEmblemContext AllianceEmblem = new AllianceEmblemContext();
        public readonly StringProperty NewDayLabel = new StringProperty();
        public readonly BoolProperty NeedToShowNewDay = new BoolProperty(false);
        public readonly BoolProperty IsRatingMessage = new BoolProperty(false);

        public MailDialogMessageContext()
        {
        }

        public MailDialogMessageContext(Message message, bool isUserMessage, long? allianceId)
        {
            _currentMessage = message;
            _questPrototypeId = message.Body.QuestPrototypeId;
            _globalMissionLeagueId = message.Body.GlobalMissionLeagueId;
            _globalMissionLeagueUiId = message.Body.GlobalMissionLeagueUiId;
            _isAllianceGlobalMission = message.Body.IsAllianceGlobalMission;
            // ColorIndex is 1 for the user's own messages and 0 for others.
            ColorIndex.Set(isUserMessage ? 1 : 0);
            TimeText.Set(Localizer.GetLocalTimeString(_currentMessage.Body.Time));

            // A ban notice needs BannedUntil; a ChatBan message without it falls through and is
            // shown as ordinary text.
            if (message.Body.TypeId == MessageTypeId.ChatBan && message.Body.BannedUntil.HasValue)
            {
                // The ban reason's string form is appended to the note key, so each reason needs
                // its own localization entry.
                string reasonNoteId = "controls-chat_moderation_reason_" + message.Body.BanReason;
                MessageText.Set(Localizer.Instance.Localize("tools-mail_message_youAreBannedInChat",
                    Localizer.GetLocalDateTimeString(message.Body.BannedUntil.Value), Localizer.Instance.Localize(reasonNoteId)));
                // Returning here leaves IsMyMessage and the alliance emblem as constructed, and
                // IsRatingMessage stays false.
                return;
            }

            // Only the displayed text gets coordinate links; OnUrlClick still passes the
            // unmodified Body.Text.
            MessageText.Set(StringUtils.MakeCoordsLinks(message.Body.Text));
            IsMyMessage.Set(isUserMessage);

            if (allianceId != null)
            {
                var note = AppModel.AllianceNotes[allianceId.Value];
                AllianceEmblem.Set(note);
            }

            // Both ids are required, matching the guard in OnRatingsButtonClick; the league UI id
            // and the alliance flag may stay null.
            IsRatingMessage.Set(_questPrototypeId != null && _globalMissionLeagueId != null);
        }

        public void SetNewDay()
        {
            NeedToShowNewDay.Set(true);
            NewDayLabel.Set(Localizer.GetLocalDateString(_currentMessage.Body.Time));
        }

        public void OnClick()
        {
            // Clicking the message body reuses the link path with no url.
            OnUrlClick(null);
        }

        public void OnUrlClick(object url)
        {
            if (_currentMessage == null || _currentMessage.Body == null)
                return;

            UrlHelper.OpenPopupWithCoordsUrl(url as string, _currentMessage.Body.Text);
        }

        public void OnRatingsButtonClick()
        {
            if (_questPrototypeId == null || _globalMissionLeagueId == null)
            {
                return;
            }

            AppViewModel.Forms.Open(FormType.GlobalMissionRatingDetailesForm, new GlobalMissionRatingDetailesContext.State
            {
                QuestPrototypeId = _questPrototypeId.Value,
                GlobalMissionLeagueId = _globalMissionLeagueId,
                GlobalMissionLeagueUiId = _globalMissionLeagueUiId,
                IsAllianceGlobalMission = _isAllianceGlobalMission
            });
        }
    }
}
