/*
 * A chat room as sent by the server, with its id and messages, plus two client-side counters that
 * ChatManager maintains and JSON skips.
 */
using System.Collections.Generic;
using Json;

namespace Assets.Model.Base.Gameplay.Chat.Data
{
    public class ChatRoom
    {
        /// <summary>
        /// Each constant is the first character of a room id; RoomId strings may be longer, and
        /// every check below looks only at that first character.
        /// </summary>
        public const char RadioRoomId = 'm';
        public const char TrueAllianceRoomId = 'a';
        public const char EntireAllianceRoomId = 't';
        public const char AllianceWallRoomId = 'w';
        public const char NewsRoomId = 'n';

        [Json("r")]
        public string RoomId;

        [Json("m")]
        public List<ChatMessage> Messages;

        /// <summary>
        /// Size of the latest batch merged into the room; a refresh replaces it, while
        /// UpdateGlobalRoomWithMessages adds to it.
        /// </summary>
        [JsonSkip]
        public int NewMessagesCountForUpdate;

        [JsonSkip]
        public int UnreadMessagesCount;

        /// <summary>
        /// Each Is check is false for a null or empty RoomId.
        /// </summary>
        public bool IsRadioRoom()
        {
            return !string.IsNullOrEmpty(RoomId) && RoomId[0] == RadioRoomId;
        }

        public bool IsAllianceRoom()
        {
            return !string.IsNullOrEmpty(RoomId) && RoomId[0] == TrueAllianceRoomId;
        }

        public bool IsAcademyRoom()
        {
            return !string.IsNullOrEmpty(RoomId) && RoomId[0] == EntireAllianceRoomId;
        }

        public bool IsWallRoom()
        {
            return !string.IsNullOrEmpty(RoomId) && RoomId[0] == AllianceWallRoomId;
        }

        public bool IsNewsRoom()
        {
            return !string.IsNullOrEmpty(RoomId) && RoomId[0] == NewsRoomId;
        }
    }
}
