/*
 * Lights one indicator dot while the chat's active room tab is the room this dot was built for.
 * Subscribe hands the chat's room-change event to the context's subscriber. Each refresh sets
 * IsActive to whether ActiveRoomTabIndex equals Room.
 */
using Assets.Model.Base;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Chat;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;

namespace Assets.ViewModel.Base.Controls.MainScene
{
    /// <summary>
    /// One dot of the chat room indicator; it is lit while its room is the active one.
    /// </summary>
    public class ActiveRoomIndicatorContext : RefreshableContext
    {
        public readonly BoolProperty IsActive = new BoolProperty();

        public ChatManager.RoomTabType Room { get; private set; }

        /// <summary>
        /// Leaves Room at the enum's zero value, so the dot is lit for whichever tab that value
        /// names.
        /// </summary>
        public ActiveRoomIndicatorContext()
        {
        }

        public ActiveRoomIndicatorContext(ChatManager.RoomTabType room)
        {
            Room = room;
        }

        protected override void Subscribe(UserReadContext user)
        {
            Subscriber.Enable(AppModel.Chat.OnRoomChanged);
        }

        protected override void Refresh(UserReadContext user)
        {
            IsActive.Set(AppModel.Chat.ActiveRoomTabIndex == Room);
        }
    }
}
