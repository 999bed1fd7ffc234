/*
 * Request and response bodies for the chat part of auto-refresh: the client sends its session,
 * last known message id and room ids, and the server answers with rooms holding new messages.
 */
using System.Collections.Generic;
using Json;

namespace Assets.Model.Base.Gameplay.Chat.Data
{
    public class ChatRefreshRequest
    {
        public ChatRefreshRequest()
        {
            // Starts empty so OnAutorefreshStarting can append to it directly.
            RoomIds = new List<string>();
        }

        [Json("s")]
        public long SessionId;

        [Json("i")]
        public long KnownMessageId;

        [Json("r")]
        public List<string> RoomIds;
    }

    public class ChatRefreshResponse
    {
        [Json("s")]
        public long SessionId;

        [Json("i")]
        public long KnownMessageId;

        [Json("r")]
        public List<ChatRoom> RoomUpdates;
    }
}
