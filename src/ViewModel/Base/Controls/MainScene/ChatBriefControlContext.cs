/*
 * Shows the last message of one chat room, with its sender, text and unread count. Subscribe ties
 * the context to the chat's update event, and each Refresh reads the room again from the chat
 * model, so the properties follow the room's latest message.
 */
using System.Linq;
using Assets.Model.Base;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Chat;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;

namespace Assets.ViewModel.Base.Controls.MainScene
{
    /// <summary>
    /// The latest message of one chat room, shown in the bottom menu, with the count of messages
    /// not yet read there. Follows every chat update.
    /// </summary>
    public class ChatBriefControlContext : RefreshableContext
    {
        public readonly IntProperty RoomIndex = new IntProperty();
        public readonly StringProperty UserName = new StringProperty();
        public readonly StringProperty Text = new StringProperty();
        public readonly IntProperty UnreadCount = new IntProperty();
        public readonly BoolProperty HasMessages = new BoolProperty();

        public ChatManager.RoomTabType Room { get; private set; }

        /// <summary>
        /// Leaves Room at the enum's default value and RoomIndex untouched.
        /// </summary>
        public ChatBriefControlContext()
        {
        }

        public ChatBriefControlContext(ChatManager.RoomTabType room)
        {
            Room = room;
            // The room is also stored as its integer value, for the view to bind to.
            RoomIndex.Set((int) room);
        }

        protected override void Subscribe(UserReadContext user)
        {
            Subscriber.Enable(AppModel.Chat.OnChatUpdated);
        }

        protected override void Refresh(UserReadContext user)
        {
            var room = AppModel.Chat.GetRoomByType(Room);
            // A missing room or message list shows the same as an empty room: no messages, empty
            // name and text, and an unread count of zero.
            var last = room != null && room.Messages != null ? room.Messages.LastOrDefault() : null;
            HasMessages.Set(last != null);
            UserName.Set(last != null ? last.UserName : string.Empty);
            Text.Set(last != null ? last.Text : string.Empty);
            UnreadCount.Set(room != null ? room.UnreadMessagesCount : 0);
        }
    }
}
