using System.Linq;
using Assets.Model.Base;
using Assets.Model.Base.Common.Misc;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Chat;
using Assets.Model.Base.Gameplay.Chat.Data;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Controls.MainScene;

namespace Assets.ViewModel.Base.Forms.Chat
{
    /// <summary>
    /// The chat window: a tab for each room the user may join, with its unread count, the
    /// messages of the active room and the line being typed. Follows every chat update and the
    /// change of the active room.
    /// </summary>
    public class ChatFormContext : FormContext
    {
        public readonly Collection<ChatBriefControlContext> Rooms = new Collection<ChatBriefControlContext>();
        public readonly Collection<ChatMessageItemContext> Messages;
        public readonly IntProperty ActiveRoom = new IntProperty();
        public readonly StringProperty MessageText = new StringProperty();
        public readonly BoolProperty CanSend = new BoolProperty();
        public readonly IntProperty MaxMessageLength = new IntProperty(ChatSendMessageCmd.MaxMessageLength);

        public ChatFormContext()
        {
            // A reply from a line's player popup puts the player's name into the line being typed.
            Messages = new Collection<ChatMessageItemContext>(false, item => item.ReplyAction = name => MessageText.Set(name + ", " + MessageText.Value));
            ActiveRoom.OnChange += () =>
            {
                // The model clears the unread count of the room it switches to.
                if (AppModel.Chat.ActiveRoomTabIndex != (ChatManager.RoomTabType) ActiveRoom.Value)
                    AppModel.Chat.ActiveRoomTabIndex = (ChatManager.RoomTabType) ActiveRoom.Value;
            };
            MessageText.OnChange += UpdateCanSend;
        }

        protected override void Initialize(UserReadContext user)
        {
            CanClose.Set(true);
        }

        protected override void Subscribe(UserReadContext user)
        {
            Subscriber.Enable(AppModel.Chat.OnChatUpdated);
            Subscriber.Enable(AppModel.Chat.OnRoomChanged);
            Subscriber.Enable(AppModel.Chat.OnRoomsCountChanged);
        }

        protected override void Refresh(UserReadContext user)
        {
            // Hidden or unknown rooms come back as None and get no tab.
            var available = AppModel.Chat.GetAvailableRooms(user)
                .Where(room => room != ChatManager.RoomTabType.None)
                .ToList();
            if (Rooms.Count != available.Count || Rooms.Where((tab, i) => tab.Room != available[i]).Any())
                Rooms.Set(available.Select(room => new ChatBriefControlContext(room)));

            ActiveRoom.Set((int) AppModel.Chat.ActiveRoomTabIndex);

            var active = AppModel.Chat.GetActiveRoom();
            Messages.Set(user, active != null && active.Messages != null ? active.Messages : Enumerable.Empty<ChatMessage>());
            UpdateCanSend();
        }

        private void UpdateCanSend()
        {
            // The news room is read only.
            var text = MessageText.Value;
            CanSend.Set(!string.IsNullOrEmpty(text) && text.Trim().Length > 0
                        && text.Length <= ChatSendMessageCmd.MaxMessageLength
                        && AppModel.Chat.ActiveRoomTabIndex != ChatManager.RoomTabType.NewsRoom);
        }

        public void OnSendClick()
        {
            if (!CanSend.Value)
                return;

            var roomId = AppModel.Chat.GetRoomStringIdByType(AppModel.Chat.ActiveRoomTabIndex);
            new ChatSendMessageCmd(MessageText.Value, roomId)
                .IfOk(cmd => MessageText.Set(string.Empty))
                .Execute();
        }
    }

    /// <summary>
    /// One line of a chat room: who wrote it and when, its text, and whether it is the user's own
    /// or a moderator's. A click opens the interaction popup of the author.
    /// </summary>
    public class ChatMessageItemContext : SimpleContext, ISettableContext2<ChatMessage>
    {
        private long _userId;

        public System.Action<string> ReplyAction;

        public readonly StringProperty UserName = new StringProperty();
        public readonly StringProperty Text = new StringProperty();
        public readonly StringProperty Time = new StringProperty();
        public readonly BoolProperty IsMine = new BoolProperty();
        public readonly BoolProperty FromModerator = new BoolProperty();
        public readonly BoolProperty IsSystem = new BoolProperty();
        public readonly IntProperty Icon = new IntProperty();

        public void Set(UserReadContext user, ChatMessage value)
        {
            _userId = value.UserId;
            UserName.Set(value.UserName ?? string.Empty);
            Text.Set(value.Text ?? string.Empty);
            Time.Set(value.Time.ToLocalTime().ToString("HH:mm"));
            IsMine.Set(value.UserId == user.Id);
            FromModerator.Set(value.FromModerator);
            // Administrative messages and wall updates have no author.
            IsSystem.Set(value.AdministrativeMessage != null || value.WallUpdate != null);
            Icon.Set((int) value.Icon);
        }

        public void OnClick()
        {
            if (IsSystem.Value || IsMine.Value)
                return;

            AppViewModel.Popups.Open(PopupType.ChatUserInteractionPopup, new ChatUserInteractionPopupContext.State
            {
                CurrentUserId = _userId,
                Message = Text.Value,
                ReplyAction = ReplyAction,
                MapPos = StringUtils.SearchForCoordsInMessageText(new System.Text.StringBuilder(Text.Value)).FirstOrDefault()
            });
        }
    }
}
