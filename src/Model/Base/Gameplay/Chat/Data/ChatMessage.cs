/*
 * JSON shapes for one chat message and for the administrative notice a message can carry, such as
 * the ban answer built on the client.
 */
using System;
using Assets.Model.Base.Common.Localization;
using Json;

namespace Assets.Model.Base.Gameplay.Chat.Data
{
    public class ChatMessage
    {
        [Json("i")]
        public long Id;

        [Json("t")]
        public DateTime Time;

        [Json("u")]
        public long UserId;

        [Json("s")]
        public int UserSegmentId;

        [Json("n")]
        public string UserName;

        [Json("m")]
        public string Text;

        [Json("p")]
        public bool FromModerator;

        /// <summary>
        /// Set on system messages; ChatSendMessageCmd fills it with ban details when the server
        /// refuses a send.
        /// </summary>
        [Json("d")]
        public AdministrativeChatMessage AdministrativeMessage;

        /// <summary>
        /// Filled on wall room messages, which ChatManager passes to the alliance wall.
        /// </summary>
        [Json("w")]
        public AllianceWallUpdateMsg WallUpdate;

        [Json(".c")]
        public ChatMessageIcon Icon;
    }

    public class AdministrativeChatMessage
    {
        [Json("t")]
        public AdministrativeChatMessageType Type;

        [Json("bn")]
        public string BannedUserName;

        [Json("u")]
        public DateTime? BannedUntil;

        [Json("r")]
        public string BanReason;

        [Json(".t")]
        public int? LocaleKeyIndex;
        [Json(".k")]
        public string[] TextKeys;
        [Json(".v")]
        public string[] TextValues;
        [Json(".lk")]
        public string[] TextKeysLocalized;
        [Json(".lv")]
        public LocalizedText[] TextValuesLocalized;
    }
}
