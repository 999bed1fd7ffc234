using System.Collections.Generic;
using System.Linq;
using Assets.Model.Base.Common.Events;
using Assets.Model.Base.Gameplay.Alliances.Data;
using Assets.Model.Base.Gameplay.Static;

namespace Assets.Model.Base.Gameplay.Alliances
{
    /// <summary>
    /// Read-only view over the alliance wall. A message counts as read once its id is in the
    /// user's read list.
    /// </summary>
    public abstract class AllianceWallWrapperReadonly : IAllianceWrapper
    {
        public readonly UserEvent MessagesCollectionChanged = new UserEvent("Wall.MessagesCollectionChanged");
        public readonly UserEvent MessagesReadChanged = new UserEvent("Wall.MessagesReadChanged");
        public readonly UserEvent<long> MessageChanged = new UserEvent<long>("Wall.MessageChanged");

        protected UserAllianceData UserAllianceData;
        protected Alliance Alliance;

        void IAllianceWrapper.InitImpl(UserAllianceData userAlliance, Alliance alliance)
        {
            UserAllianceData = userAlliance.MustBeUpdatable();
            Alliance = alliance;
        }

        /// <summary>
        /// Read through the alliance each time, since a refresh may hand the alliance a new wall.
        /// </summary>
        protected AllianceWallData WallData
        {
            get { return Alliance != null && Alliance.GameData != null ? Alliance.GameData.WallData : null; }
        }

        public bool HasWall
        {
            get { return WallData != null; }
        }

        public IEnumerable<AllianceWallMessage> Messages
        {
            get { return HasWall ? WallData.Messages.AsReadOnly() : Enumerable.Empty<AllianceWallMessage>(); }
        }

        public AllianceWallMessage GetMessage(long messageId)
        {
            AllianceWallMessage message;
            return HasWall && WallData.MessagesById.TryGetValue(messageId, out message) ? message : null;
        }

        public IEnumerable<AllianceWallMessage> GetMessages(WallMessageGroupId groupId)
        {
            return Messages.Where(m => m.GroupId == groupId);
        }

        public bool IsRead(AllianceWallMessage message)
        {
            return UserAllianceData.ReadWallMessages != null && UserAllianceData.ReadWallMessages.Contains(message.Id);
        }

        public int GetUnreadCount()
        {
            return Messages.Count(m => !IsRead(m));
        }

        public int GetUnreadCount(WallMessageGroupId groupId)
        {
            return GetMessages(groupId).Count(m => !IsRead(m));
        }

        /// <summary>
        /// Unread posts of every group but the alliance's global events: the members' own requests.
        /// </summary>
        public int GetPrivateEventsUnreadCount()
        {
            return Messages.Count(m => m.GroupId != WallMessageGroupId.GlobalEvents && !IsRead(m));
        }

        /// <summary>
        /// True when the player already has as many posts in the group as the wall settings allow.
        /// </summary>
        public bool IsLimitReached(WallMessageGroupId groupId)
        {
            int limit = StaticData.Current.AllianceData.AllianceWallSettings[groupId].ActiveMessagesLimit;
            return GetMessages(groupId).Count(m => m.CreatorId == AppModel.UserId) >= limit;
        }
    }
}
