/*
 * Sends a chat message to one room through the ChatSendMessage server command. The constructor
 * first checks for the configured debug prefix; a message that has it runs a local debug action
 * and marks the command as a debug command. OnStarting then rejects the news room and reports that
 * mark. When the server answers with Status false, OnOk builds a ban notice and appends it to the
 * global room through ChatManager.
 */
using Assets.Model.Base.Common.Errors;
using Assets.Model.Base.Common.Events;
using Assets.Model.Base.Common.Misc;
using Assets.Model.Base.Gameplay.Chat.Data;
using Assets.Model.Base.Network.GameServer;
using Json;

namespace Assets.Model.Base.Gameplay.Chat
{
    public class ChatSendMessageCmd : GameCmd<ChatSendMessageCmd.Input, ChatSendMessageCmd.Output>
    {
        public static readonly int MaxMessageLength = 1024;
        private bool _isDebugCommand;

        public ChatSendMessageCmd(string message, char? roomId)
        {
            // Runs at construction, so any debug action happens as soon as the command object is
            // created, before it starts.
            TryInitDebugCommand(message);

            // A null roomId becomes the single character '\0', so RoomId always has one character
            // for Validate to read; GetRoomTypeById maps '\0' to null, which passes validation.
            Init(cmdName: "ChatSendMessage",
                input: new Input
                {
                    Message = message,
                    RoomId = roomId.GetValueOrDefault().ToString()
                }
            );
        }

        protected override bool OnStarting()
        {
            Validate();
            // Validate throws ClientLogicException for the news room before the debug mark is
            // returned.
            return _isDebugCommand;
        }

        protected override void OnOk(Output result)
        {
            // A null result or a true Status needs nothing here.
            if (result != null && result.Status == false)
            {
                var systemMessage = new AdministrativeChatMessage
                {
                    Type = AdministrativeChatMessageType.BannedUserAnswer,
                    BanReason = result.BanReason,
                    BannedUntil = result.BannedUntil,
                };

                var chatMessage = new ChatMessage
                {
                    AdministrativeMessage = systemMessage,
                    Time = AppModel.ServerTime.UtcNow,
                };

                // The notice carries no text, only the ban details and the current server time,
                // and ChatManager raises OnChatUpdated after appending it.
                AppModel.Chat.UpdateGlobalRoomWithMessages(new System.Collections.Generic.List<ChatMessage> { chatMessage });
            }
        }

        private void TryInitDebugCommand(string message)
        {
            // An empty or unset prefix setting turns debug commands off.
            if (string.IsNullOrEmpty(AppModel.Settings.Features.DebugConsoleCommand))
            {
                return;
            }

            if (!message.StartsWith(AppModel.Settings.Features.DebugConsoleCommand, System.StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            // If the message is exactly the prefix, the command word is empty.
            var cmdKind = message.Substring(System.Math.Min(AppModel.Settings.Features.DebugConsoleCommand.Length + 1, message.Length));
            // The command word starts one character past the prefix. Example: with a
            // four-character prefix, a message such as "/dbg crash" gives Substring(5), which is
            // "crash".
            switch (cmdKind)
            {
                case "reset":
                    AppModel.Settings.ResetAllSettings();
                    break;
                case "crash":
                    CrashHelper.InitiateCrash();
                    break;
                case "crashfabric":
                    CrashHelper.InitiateFabricCrash();
                    break;
                case "crashzero":
                    CrashHelper.InitiateCrashZeroDivision();
                    break;
                case "crashnull":
                    CrashHelper.InitiateCrashNullPointer();
                    break;
                case "crashout":
                    CrashHelper.InitiateCrashOutOfRange();
                    break;
                case "throw":
                    CrashHelper.InitiateException();
                    break;
                default:
                    break;
            }

            // Any message with the prefix is marked, even when the command word matches no case.
            _isDebugCommand = true;
        }

        private void Validate()
        {
            var roomId = AppModel.Chat.GetRoomTypeById(Request.Dto.RoomId[0]);
            if (roomId != null && roomId == ChatManager.RoomTabType.NewsRoom)
            {
                throw new ClientLogicException("Trying to send message to News Room.");
            }
        }

        public class Input
        {
            [Json.Json("r")]
            public string RoomId;

            [Json.Json("m")]
            public string Message;
        }

        public class Output
        {
            [Json.Json("s")]
            public bool Status;

            [Json.Json("b")]
            public System.DateTime? BannedUntil;

            [Json.Json("r")]
            public string BanReason;
        }
    }
}
