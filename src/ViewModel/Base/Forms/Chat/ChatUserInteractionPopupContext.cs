/*
 * Drives the popup opened on a chat user's message. Set fills the view properties from the State
 * passed in, and the click handlers act on that same State afterwards. The go-to-coordinates
 * button uses State.MapPos when it is given, otherwise the first position
 * StringUtils.ExtractFirstMapPosition finds in the message text, and the position is kept in
 * _mapPos for GoToCoordsClick. The ban dropdowns are built only for a moderator in the global room
 * tab, and OnBanClick reads their selected indexes back. The user note is requested at the end of
 * Set, and its callback fills the user, coordinates and bookmark controls and the name that
 * OnReplyClick passes on.
 */
namespace Assets.ViewModel.Base.Forms.Chat
{
    using Assets.Dependencies.Utility;
    using Assets.Model.Base;
    using Assets.Model.Base.Common.Localization;
    using Assets.Model.Base.Common.Misc;
    using Assets.Model.Base.Gameplay;
    using Assets.Model.Base.Gameplay.Chat;
    using Assets.Model.Base.Gameplay.Map;
    using Assets.Model.Base.Gameplay.Users.Notes;
    using Assets.ViewModel.Base.Common.Contextes;
    using Assets.ViewModel.Base.Common.Contextes.Core;
    using Assets.ViewModel.Base.Controls;
    using Assets.ViewModel.Base.Controls.DropDown;
    using Assets.ViewModel.Base.Controls.MainScene.Map;
    using Assets.ViewModel.Base.Forms.Mail;
    using System;
    using System.Linq;

    public class ChatUserInteractionPopupContext : PopupContext<ChatUserInteractionPopupContext.State>
    {
        /// <summary>
        /// Set by CheckBanReason from the reason dropdown just before a ban is sent; an empty
        /// string means the index matched no entry.
        /// </summary>
        private string _banReason;
        /// <summary>
        /// Set by CheckBanTime from the time dropdown; -1 means the index matched no entry.
        /// </summary>
        private int _banTime;
        /// <summary>
        /// Filled only when the user note callback runs, so it stays null until then.
        /// </summary>
        private string _userName;
        public readonly UserNoteContext User = new UserNoteContext();
        public readonly CoordinatesContext Coordinates = new CoordinatesContext();
        public readonly StringProperty VisitSectorButton = new StringProperty();
        public readonly BookmarkButtonContext BookmarkButton = new BookmarkButtonContext();
        public readonly BoolProperty IsMessageHaveCoords = new BoolProperty();
        public readonly BoolProperty UserIsModerator = new BoolProperty();
        public readonly DropDownMenuContext BanReason = new DropDownMenuContext();
        public readonly DropDownMenuContext BanTime = new DropDownMenuContext();
        public readonly StringProperty GoToCoordsButtonText = new StringProperty();
        public readonly BoolProperty IsPersonal = new BoolProperty();
        /// <summary>
        /// Position the go-to-coordinates button opens; it is only assigned when a non-null
        /// position is found.
        /// </summary>
        private MapPos _mapPos;

        public ChatUserInteractionPopupContext()
        {
        }

        protected override void Set()
        {
            this.VisitSectorButton.Set(Localizer.Instance.Localize("forms-formGlobalMap-mapLayer-sectorMapLayer-sectorDescriptionControl-enterSector"));
            this.IsPersonal.Set(this.CurrentState.IsPersonal);
            if (this.CurrentState.MapPos != null)
            {
                this.SetGoToCoordsButton(this.CurrentState.MapPos);
            }
            else
            {
                this.SetGoToCoordsButton(StringUtils.ExtractFirstMapPosition(this.CurrentState.Message));
            }
            using (UserReadContext userReadContext = AppModel.ReadUser())
            {
                // The moderator controls need both the user's moderator mode and the global room
                // as the active chat tab; in any other tab UserIsModerator is false and the
                // dropdowns are not built.
                bool isModerator = userReadContext.KnownUsers.CheckCurrentUserModeratorMode() && (AppModel.Chat.ActiveRoomTabIndex == ChatManager.RoomTabType.GlobalRoom);
                this.UserIsModerator.Set(isModerator);
                if (isModerator)
                {
                    this.BuildModerationBlock();
                }
            }
            // The note arrives through SetUserNote, so User, Coordinates and BookmarkButton are
            // filled whenever the request completes, not necessarily before Set returns.
            AppModel.UserNotes.Request(this.CurrentState.CurrentUserId, new Action<UserNote>(this.SetUserNote), null);
        }

        private void SetGoToCoordsButton(MapPos mapPos)
        {
            // Hides the button when no position exists, for example when State.MapPos is null and
            // the message contains no position.
            this.IsMessageHaveCoords.Set(mapPos != null);
            if (mapPos != null)
            {
                this._mapPos = mapPos;
                this.GoToCoordsButtonText.Set(string.Format("{0}: (x: {1}; y: {2})", Localizer.Instance.Localize("controls-chat-gotoCoordinates"), this._mapPos.X, this._mapPos.Y));
            }
        }

        private void SetUserNote(UserNote note)
        {
            this.User.Set(note);
            this._userName = note.UserName;
            this.Coordinates.Set(note);
            this.BookmarkButton.Set(note.Id, null);
        }

        private void BuildModerationBlock()
        {
            string[] banReasons = new string[] { "controls-chat_moderation_reason_foul_language", "controls-chat_moderation_reason_spamming", "controls-chat_moderation_reason_trade", "controls-chat_moderation_reason_threatening" };
            // The items hold the localization keys themselves, in the order CheckBanReason maps
            // back: index 0 is foul language and index 3 is threatening.
            this.BanReason.Set((from reason in banReasons select new DropDownItemContext.DropdownItemState { SpriteName = string.Empty, Text = reason }).ToList<DropDownItemContext.DropdownItemState>(), 0, true);
            // Unlike the reasons, the time labels are localized here, with a count prefixed to the
            // first three; their order must match the cases in CheckBanTime.
            string[] banTimes = new string[] { string.Format("1 {0}", Localizer.Instance.Localize("controls-chat_moderation_time_hour")), string.Format("1 {0}", Localizer.Instance.Localize("controls-chat_moderation_time_day")), string.Format("3 {0}", Localizer.Instance.Localize("model-data-users-trading-tradingOffer-day2")), Localizer.Instance.Localize("controls-chat_moderation_time_week") };
            this.BanTime.Set((from type in banTimes select new DropDownItemContext.DropdownItemState { SpriteName = string.Empty, Text = type }).ToList<DropDownItemContext.DropdownItemState>(), 0, false);
        }

        private void CheckBanReason()
        {
            // Turns the dropdown index into the reason text sent with BanUserInChatCmd, so
            // reordering the array in BuildModerationBlock without changing these cases would send
            // the wrong reason.
            switch (this.BanReason.Index)
            {
                case 0:
                    this._banReason = "foul_language";
                    break;

                case 1:
                    this._banReason = "spamming";
                    break;

                case 2:
                    this._banReason = "trade";
                    break;

                case 3:
                    this._banReason = "threatening";
                    break;

                default:
                    this._banReason = string.Empty;
                    break;
            }
        }

        private void CheckBanTime()
        {
            // Indexes 0 to 3 give 1, 24, 72 and 168, the value sent as the ban time, in the same
            // order as the 1 hour, 1 day, 3 day and week labels.
            switch (this.BanTime.Index)
            {
                case 0:
                    this._banTime = 1;
                    break;

                case 1:
                    this._banTime = 0x18;
                    break;

                case 2:
                    this._banTime = 0x48;
                    break;

                case 3:
                    this._banTime = 0xa8;
                    break;

                default:
                    this._banTime = -1;
                    break;
            }
        }

        public void GoToCoordsClick()
        {
            if (this._mapPos != null)
            {
                // Opens the global map at the stored position, then closes the open form and every
                // popup, this one included.
                AppViewModel.SceneManager.OpenMap(this._mapPos, GlobalMapContext.GlobalMapStates.Normal, true);
                AppViewModel.Forms.Close();
                AppViewModel.CloseAllPopups();
            }
        }

        public void OnBanClick()
        {
            // Both fields are recomputed from the dropdowns on each click, so the latest selection
            // is the one that gets sent.
            this.CheckBanReason();
            this.CheckBanTime();
            // An unmatched index on either dropdown leaves the popup open and sends nothing.
            if ((this._banReason.Length != 0) && (this._banTime != -1))
            {
                new BanUserInChatCmd(this.CurrentState.CurrentUserId, this._banTime, this._banReason).Execute();
                this.ClosePopup();
            }
        }

        public void OnReplyClick()
        {
            // The popup closes before the reply callback is invoked with the user's name, which is
            // still null if the note has not arrived yet.
            this.ClosePopup();
            if (this.CurrentState.ReplyAction != null)
            {
                this.CurrentState.ReplyAction(this._userName);
            }
        }

        public void OnCopyClick()
        {
            UniPasteBoard.SetClipBoardString(this.CurrentState.Message);
            this.ClosePopup();
        }

        public void OnOpenDialogClick()
        {
            this.ClosePopup();
            // Opens the mail dialog form addressed to the same user id this popup was opened for.
            AppViewModel.Forms.Open(FormType.MailDialogForm, new MailDialogFormContext.State { DialogUserId = this.CurrentState.CurrentUserId });
        }

        public void ClosePopup()
        {
            this.Close(false);
        }

        public class State
        {
            public MapPos MapPos;
            /// <summary>
            /// Stays -1 until the caller supplies the id of the user the popup acts on.
            /// </summary>
            public long CurrentUserId = -1L;
            public string Message;
            public Action<string> ReplyAction;
            public bool IsPersonal;
        }
    }
}
