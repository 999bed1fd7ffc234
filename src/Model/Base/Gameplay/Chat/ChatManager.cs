/*
 * Keeps the client's chat rooms, filled from auto-refresh replies, and tracks which room tab the
 * user is viewing. OnAutorefreshStarting puts the session id, the last known message id and the
 * joinable room ids into each refresh request. AutorefreshSucceed reads the reply, censors it,
 * merges messages into the rooms dictionary, trims each room and hands wall messages to the
 * alliance wall. Alliance change events reset the tab and drop the alliance rooms. Rooms are keyed
 * by the server's room id string but looked up by its first character, and the dictionary is
 * locked around access; Init subscribes to alliance events and Clear unsubscribes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Model.Base.Common;
using Assets.Model.Base.Common.Events;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Gameplay.Alliances;
using Assets.Model.Base.Gameplay.Alliances.Data;
using Assets.Model.Base.Gameplay.AutoRefresh;
using Assets.Model.Base.Gameplay.Chat.Data;
using Assets.Model.Base.Gameplay.Users;
using Assets.Model.Base.Common.ProfanityFilter;

namespace Assets.Model.Base.Gameplay.Chat
{
    public class ChatManager
    {
        /// <summary>
        /// Tab kinds shown in the chat UI; the first four take the values 0 to 3, and each maps to
        /// one room id character through GetRoomStringIdByType. The alliance wall room has no tab
        /// kind.
        /// </summary>
        public enum RoomTabType
        {
            NewsRoom,
            GlobalRoom,
            EntireAllianceRoom,
            TrueAllianceRoom,
            /// <summary>
            /// The value GetAvailableRooms gives a hidden or unknown room.
            /// </summary>
            None = -1
        }

        /// <summary>
        /// Rooms received from the server, keyed by the full RoomId; GetRoom looks them up by the
        /// first character only.
        /// </summary>
        private readonly Dictionary<string, ChatRoom> _rooms = new Dictionary<string, ChatRoom>();

        /// <summary>
        /// Upper bound on stored messages, applied to every room after each refresh, not only to
        /// the radio room.
        /// </summary>
        private int _maxMessagesPerRadioRoom;
        /// <summary>
        /// Last message id confirmed by the server, sent with each refresh and replaced by each
        /// reply. Zero means nothing has arrived yet, which changes how unread counts are worked
        /// out for new rooms.
        /// </summary>
        private long _knownMessageId;
        /// <summary>
        /// Server chat session; a reply with a different session id makes AutorefreshSucceed drop
        /// all rooms and rebuild them.
        /// </summary>
        private long _sessionId;
        private RoomTabType _activeRoomTabIndex;

        public EventNoExcept OnChatUpdated = new EventNoExcept(null);
        public EventNoExcept OnRoomChanged = new EventNoExcept(null);
        public EventNoExcept OnRoomsCountChanged = new EventNoExcept(null);

        public ChatManager()
        {
        }

        public RoomTabType ActiveRoomTabIndex
        {
            get { return _activeRoomTabIndex; }
            // Switching tabs, even to the same tab, marks the newly active room as read; if that
            // room has not arrived yet no count changes, but OnRoomChanged is still raised.
            set
            {
                _activeRoomTabIndex = value;
                var activeRoom = GetActiveRoom();
                if (activeRoom != null)
                {
                    activeRoom.UnreadMessagesCount = 0;
                }
                OnRoomChanged.Enqueue();
            }
        }

        /// <summary>
        /// Picks the starting tab: a Trainee member starts in EntireAllianceRoom, any other ranked
        /// member in TrueAllianceRoom, and a user lacking either alliance id or rank in GlobalRoom.
        /// The rooms are then emptied, so the next refresh fills the chosen room.
        /// </summary>
        public void Init(int maxMessagesPerRoom, User user)
        {
            _maxMessagesPerRadioRoom = maxMessagesPerRoom;

            if (user.GameData != null && user.GameData.AllianceData != null
                && user.GameData.AllianceData.AllianceId.HasValue
                && user.GameData.AllianceData.RankId.HasValue
                )
            {
                ActiveRoomTabIndex = user.GameData.AllianceData.RankId.Value == AllianceMemberRankId.Trainee
                    ? RoomTabType.EntireAllianceRoom
                    : RoomTabType.TrueAllianceRoom;
            }
            else
            {
                ActiveRoomTabIndex = RoomTabType.GlobalRoom;
            }

            StaticEvent.SubscribeSync<AllianceChanged>("allianceChanges", ProcessAllianceChanging);

            lock (_rooms)
            {
                _rooms.Clear();
            }
        }

        /// <summary>
        /// Leaving an alliance or moving to another one sends the user to the global tab and drops
        /// both alliance rooms, so later refreshes can refill them for the new membership. Entering
        /// an alliance changes no rooms; every kind, handled or not, still raises
        /// OnRoomsCountChanged.
        /// </summary>
        private void ProcessAllianceChanging(AllianceChanged eventObj)
        {
            switch (eventObj.Kind)
            {
                case AllianceChangingKind.EnterAlliance:
                    break;

                case AllianceChangingKind.LeaveAlliance:
                    lock (_rooms)
                    {
                        ActiveRoomTabIndex = RoomTabType.GlobalRoom;
                        OnChatUpdated.Enqueue();
                        // DeleteRoom takes no lock itself, so it runs while _rooms is already held
                        // here.
                        DeleteRoom(RoomTabType.EntireAllianceRoom);
                        DeleteRoom(RoomTabType.TrueAllianceRoom);
                    }
                    break;

                case AllianceChangingKind.EnterToAnotherAlliance:
                    lock (_rooms)
                    {
                        ActiveRoomTabIndex = RoomTabType.GlobalRoom;
                        OnChatUpdated.Enqueue();
                        DeleteRoom(RoomTabType.EntireAllianceRoom);
                        DeleteRoom(RoomTabType.TrueAllianceRoom);
                    }
                    break;            
            }
            OnRoomsCountChanged.Enqueue();
        }

        public void Clear()
        {
            // Only the known message id and the event subscription are reset; the rooms and the
            // session id stay as they are.
            _knownMessageId = 0;
            StaticEvent.Unsubscribe<AllianceChanged>(ProcessAllianceChanging);
        }

        public char? GetRoomStringIdByType(RoomTabType type)
        {
            switch (type)
            {
                case RoomTabType.TrueAllianceRoom:
                    return ChatRoom.TrueAllianceRoomId;
                case RoomTabType.EntireAllianceRoom:
                    return ChatRoom.EntireAllianceRoomId;
                case RoomTabType.GlobalRoom:
                    return ChatRoom.RadioRoomId;
                case RoomTabType.NewsRoom:
                    return ChatRoom.NewsRoomId;

                default:
                    return null;
            }
        }

        /// <summary>
        /// Reverse of GetRoomStringIdByType; the wall room's character and any unknown character
        /// give null.
        /// </summary>
        public RoomTabType? GetRoomTypeById(char id)
        {
            switch (id)
            {
                case ChatRoom.TrueAllianceRoomId:
                    return RoomTabType.TrueAllianceRoom;
                case ChatRoom.EntireAllianceRoomId:
                    return RoomTabType.EntireAllianceRoom;
                case ChatRoom.RadioRoomId:
                    return RoomTabType.GlobalRoom;
                case ChatRoom.NewsRoomId:
                    return RoomTabType.NewsRoom;

                default:
                    return null;
            }
        }

        /// <summary>
        /// Maps each joinable room id, in GetRoomsToJoin order, to a tab kind, putting None in
        /// place of the wall room and of any hidden alliance room, so the list keeps one entry per
        /// joinable room. Example: a Trainee in an alliance with an academy joins m, n, w and t,
        /// which gives GlobalRoom, NewsRoom, None, EntireAllianceRoom.
        /// </summary>
        public List<RoomTabType> GetAvailableRooms(UserReadContext user)
        {
            var result = GetRoomsToJoin(user)
                .Select(i =>
                {
                    var roomType = GetRoomTypeById(i[0]);
                    if (roomType == null)
                    {
                        return (RoomTabType) (-1);
                    }

                    if (roomType == RoomTabType.TrueAllianceRoom && roomType != null &&
                        IsTrueAllianceRoomHidden(user))
                    {
                        return (RoomTabType) (-1);
                    }

                    if (roomType == RoomTabType.EntireAllianceRoom && roomType != null &&
                        IsEntireAllianceRoomHidden(user))
                    {
                        return (RoomTabType) (-1);
                    }

                    return roomType.Value;
                });

            return result.ToList();
        }

        public ChatRoom GetRoomByType(RoomTabType type)
        {
            return GetRoom(GetRoomStringIdByType(type));
        }

        public ChatRoom GetActiveRoom()
        {
            return GetRoomByType(ActiveRoomTabIndex);
        }

        /// <summary>
        /// Returns null for a null id or when no key starts with that character; if several keys
        /// share it, whichever the dictionary enumerates first is returned.
        /// </summary>
        public ChatRoom GetRoom(char? roomId)
        {
            if (roomId == null)
            {
                return null;
            }

            lock (_rooms)
            {
                var keyValuePair = _rooms.FirstOrDefault(room => room.Key[0] == roomId.Value && roomId != null);
                return keyValuePair.Value;
            }
        }

        /// <summary>
        /// Radio and news are always joined. A member ranked numerically below Invited also joins
        /// the wall and the academy-wide room, and one below Trainee joins the true alliance room
        /// too. Each id is a one-character string.
        /// </summary>
        private List<string> GetRoomsToJoin(UserReadContext user)
        {
            var result = new List<string> {ChatRoom.RadioRoomId.ToString(), ChatRoom.NewsRoomId.ToString()};
            if (user.Alliance.UserAllianceId != null)
            {
                if (user.Alliance.UserRankId != null)
                {
                    if (user.Alliance.UserRankId < AllianceMemberRankId.Invited)
                    {
                        if (user.Alliance.UserAllianceId != null)
                        {
                            result.Add(ChatRoom.AllianceWallRoomId.ToString());

                            result.Add(ChatRoom.EntireAllianceRoomId.ToString());

                            if (user.Alliance.UserRankId < AllianceMemberRankId.Trainee)
                            {
                                result.Add(ChatRoom.TrueAllianceRoomId.ToString());
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Finds the room by its first character, then removes it under its full RoomId key.
        /// </summary>
        private void DeleteRoom(RoomTabType type)
        {
            var room = GetRoomByType(type);
            if (room == null)
            {
                return;
            }

            ChatRoom value;
            if (_rooms.TryGetValue(room.RoomId, out value))
            {
                _rooms.Remove(room.RoomId);
            }
        }

        /// <summary>
        /// Expects requestDto.ChatRefresh to be present; room ids are appended to whatever RoomIds
        /// already holds.
        /// </summary>
        public void OnAutorefreshStarting(AutoRefreshRequestDto requestDto)
        {
            var roomRefreshDto = requestDto.ChatRefresh;
            roomRefreshDto.SessionId = _sessionId;
            roomRefreshDto.KnownMessageId = _knownMessageId;
            using (var user = AppModel.ReadUser())
            {
                roomRefreshDto.RoomIds.AddRange(GetRoomsToJoin(user));
            }
        }

        public void AutorefreshSucceed(AutoRefreshResponseDto response)
        {
            var chatDto = response.ChatRefresh;
            if (chatDto == null)
            {
                return;
            }

            // A changed session id means the server's view started over, so every stored room is
            // dropped and rebuilt from this reply.
            var needFullSync = chatDto.SessionId != _sessionId;
            if (needFullSync)
            {
                lock (_rooms)
                {
                    _rooms.Clear();
                }
            }

            // The previous known id is saved before being overwritten, because unread counting for
            // newly created rooms below needs it.
            var lastKnownMessageId = _knownMessageId;
            _sessionId = chatDto.SessionId;
            _knownMessageId = chatDto.KnownMessageId;
            // A missing or empty update list ends here, after the new session and known id are
            // stored and without raising OnChatUpdated.
            if (chatDto.RoomUpdates == null || chatDto.RoomUpdates.Count == 0)
            {
                return;
            }

            // Censoring runs before merging, so blacklisted senders and uncensored text never
            // reach a stored room.
            CensorMessages(chatDto);

            lock (_rooms)
            {
                foreach (var roomDto in chatDto.RoomUpdates)
                {
                    // Wall messages are not stored as a room; they go to the alliance wall after
                    // the lock is released.
                    if (roomDto.IsWallRoom())
                    {
                        continue;
                    }

                    ChatRoom room;
                    if (_rooms.TryGetValue(roomDto.RoomId, out room))
                    {
                        // An existing room gets the batch appended; NewMessagesCountForUpdate
                        // holds only this batch's size, and unread counts grow unless the room is
                        // the radio room or the one on screen.
                        room.Messages.AddRange(roomDto.Messages);
                        room.NewMessagesCountForUpdate = roomDto.Messages.Count();
                        if (!room.IsRadioRoom() && GetActiveRoom() != room)
                        {
                            room.UnreadMessagesCount += room.NewMessagesCountForUpdate;
                        }
                    }
                    else
                    {
                        // A new room stores the received object itself. Its unread count takes
                        // only messages newer than the previous known id, or newer than the new
                        // known id on the first sync. Example: previous id 0, reply id 120,
                        // messages 100 to 130 give ids 121 to 130, so 10 unread.
                        _rooms[roomDto.RoomId] = roomDto;
                        if (!roomDto.IsRadioRoom() && GetActiveRoom() != roomDto)
                        {
                            roomDto.UnreadMessagesCount += roomDto.Messages.Count(m =>
                                m.Id > (lastKnownMessageId > 0 ? lastKnownMessageId : _knownMessageId));
                        }
                    }
                }

                foreach (var room in _rooms.Values)
                {
                    // Keeps only the newest messages in each room. Example: a cap of 50 and 70
                    // messages gives startIndex 20, so the 20 oldest are removed; 50 or fewer
                    // leaves the room untouched.
                    var startIndex = room.Messages.Count - _maxMessagesPerRadioRoom;
                    if (startIndex > 0)
                    {
                        room.Messages.RemoveRange(0, startIndex);
                    }
                }
            }

            OnChatUpdated.Enqueue();

            var wallRoom = chatDto.RoomUpdates.FirstOrDefault(r => r.IsWallRoom());
            if (wallRoom != null && wallRoom.Messages != null)
            {
                // It is OK to use edit user context here. Write actions in Alliance Wall are really rare
                using (var context = AppModel.EditUserOrUseCurrent())
                {
                    if (context.Alliance != null && context.Alliance.Initialized)
                    {
                        context.Alliance.Wall.ProcessChatUpdate(wallRoom.Messages);
                    }
                }
            }
        }

        /// <summary>
        /// The blacklist is copied while the read context is open so it can be used after the
        /// context is disposed; no user or an empty list skips filtering. Every room in the reply,
        /// the wall room included, loses messages from blacklisted user ids, and each remaining
        /// text passes through ProfanityManager.Censor.
        /// </summary>
        static private void CensorMessages(ChatRefreshResponse chatDto)
        {
            List<long> blackList = null;


            using (var readUser = AppModel.TryReadUser())
            {
                if (readUser != null)
                {
                    if (readUser.Messages.BlackList.Count > 0)
                    {
                        blackList = new List<long>(readUser.Messages.BlackList);
                    }
                }
            }

            foreach (var room in chatDto.RoomUpdates)
            {
                if (blackList != null)
                {
                    room.Messages.RemoveAll(m => blackList.Contains(m.UserId));
                }

                room.Messages.ForEach(message => message.Text = ProfanityManager.Censor(message.Text));
            }
        }

        /// <summary>
        /// Adds locally built messages to the radio room, which must already exist. Unlike a
        /// refresh, NewMessagesCountForUpdate is increased rather than replaced, and unread counts
        /// are not touched.
        /// </summary>
        public void UpdateGlobalRoomWithMessages(List<ChatMessage> messages)
        {
            var room = GetRoom(ChatRoom.RadioRoomId);

            lock (_rooms)
            {
                foreach (var message in messages)
                {
                    room.Messages.Add(message);
                }

                room.NewMessagesCountForUpdate += messages.Count;
            }

            OnChatUpdated.Enqueue();
        }

        /// <summary>
        /// The academy-wide tab is hidden without alliance data or when the alliance has no
        /// academy.
        /// </summary>
        private static bool IsEntireAllianceRoomHidden(UserReadContext user)
        {
            return user.Alliance == null || !user.Alliance.HasAcademy;
        }

        /// <summary>
        /// The true alliance tab is hidden without alliance data, with an alliance id below 1, or
        /// for a rank numerically at or above Trainee.
        /// </summary>
        private static bool IsTrueAllianceRoomHidden(UserReadContext user)
        {
            return user.Alliance == null || user.Alliance.UserAllianceId < 1 || user.Alliance.UserRankId >= AllianceMemberRankId.Trainee;
        }

    }
}
