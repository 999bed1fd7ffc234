using System.Collections.Generic;
using System.Linq;
using Assets.Model.Base.Gameplay.Alliances.Data;
using Assets.Model.Base.Gameplay.Chat.Data;

namespace Assets.Model.Base.Gameplay.Alliances
{
    /// <summary>
    /// Changes the wall and the user's read list. Reads, and read marks dropped with deleted posts,
    /// wait in the pending lists until the next request takes them.
    /// </summary>
    public class AllianceWallWrapper : AllianceWallWrapperReadonly
    {
        private List<long> _readMessages = new List<long>();
        private List<long> _droppedReadMessages = new List<long>();

        /// <summary>
        /// With changeRevision the alliance's local revision steps along, for a change that is the
        /// next one the server made.
        /// </summary>
        public void AddMessage(AllianceWallMessage message, bool changeRevision)
        {
            if (!HasWall || GetMessage(message.Id) != null) return;
            WallData.Messages.Add(message);
            WallData.ResetMessagesById();
            if (message.Id > WallData.LastMessageId)
            {
                WallData.LastMessageId = message.Id;
            }
            if (changeRevision)
            {
                Alliance.GameData.ChangeRevision();
            }
            MessagesCollectionChanged.Enqueue();
        }

        /// <summary>
        /// Replaces the stored message of the same id; an unknown id changes nothing.
        /// </summary>
        public void EditMessage(AllianceWallMessage message)
        {
            if (!HasWall) return;
            int index = WallData.Messages.FindIndex(m => m.Id == message.Id);
            if (index < 0) return;
            WallData.Messages[index] = message;
            WallData.ResetMessagesById();
            MessageChanged.Enqueue(message.Id);
            MessagesCollectionChanged.Enqueue();
        }

        /// <summary>
        /// A deleted message that was read leaves the read list, and the server is told to drop it
        /// there too.
        /// </summary>
        public void DeleteMessage(long messageId, bool changeRevision)
        {
            AllianceWallMessage message = GetMessage(messageId);
            if (message == null) return;
            WallData.Messages.Remove(message);
            WallData.ResetMessagesById();
            if (UserAllianceData.ReadWallMessages != null && UserAllianceData.ReadWallMessages.Remove(messageId))
            {
                _readMessages.Remove(messageId);
                _droppedReadMessages.Add(messageId);
                MessagesReadChanged.Enqueue();
            }
            if (changeRevision)
            {
                Alliance.GameData.ChangeRevision();
            }
            MessageChanged.Enqueue(messageId);
            MessagesCollectionChanged.Enqueue();
        }

        public void MarkMessageAsRead(long messageId)
        {
            if (UserAllianceData.ReadWallMessages == null)
            {
                UserAllianceData.ReadWallMessages = new List<long>();
            }
            if (UserAllianceData.ReadWallMessages.Contains(messageId)) return;
            UserAllianceData.ReadWallMessages.Add(messageId);
            _readMessages.Add(messageId);
            MessagesReadChanged.Enqueue();
        }

        /// <summary>
        /// A refresh replaces the read list with the server's, which lacks the reads still in
        /// flight or waiting; they are put back here.
        /// </summary>
        public void ApplyReadMessages()
        {
            if (_readMessages.Count == 0) return;
            if (UserAllianceData.ReadWallMessages == null)
            {
                UserAllianceData.ReadWallMessages = new List<long>();
            }
            foreach (long messageId in _readMessages.Where(id => !UserAllianceData.ReadWallMessages.Contains(id)))
            {
                UserAllianceData.ReadWallMessages.Add(messageId);
            }
            MessagesReadChanged.Enqueue();
        }

        public List<long> PurgeReadMessaged()
        {
            return Purge(ref _readMessages);
        }

        public List<long> PurgeDropReadMessaged()
        {
            return Purge(ref _droppedReadMessages);
        }

        public void UndoPurgeReadMessages(List<long> readMessages)
        {
            _readMessages.AddRange(readMessages);
        }

        public void UndoPurgeDroppedMessages(List<long> droppedMessages)
        {
            _droppedReadMessages.AddRange(droppedMessages);
        }

        private static List<long> Purge(ref List<long> pending)
        {
            if (pending.Count == 0) return null;
            List<long> purged = pending;
            pending = new List<long>();
            return purged;
        }

        /// <summary>
        /// The posts of a member who left the alliance go with them.
        /// </summary>
        public void OnUserRemovedFromAlliance(long userId)
        {
            foreach (AllianceWallMessage message in Messages.Where(m => m.CreatorId == userId).ToList())
            {
                DeleteMessage(message.Id, false);
            }
        }

        /// <summary>
        /// Applies the wall changes that came with the chat. A change the alliance revision already
        /// covers is skipped; the one right after it also steps the revision.
        /// </summary>
        public void ProcessChatUpdate(List<ChatMessage> messages)
        {
            foreach (ChatMessage chatMessage in messages)
            {
                AllianceWallUpdateMsg update = chatMessage.WallUpdate;
                if (update == null || Alliance == null || update.AllianceId != Alliance.Id) continue;
                long revision = Alliance.GameData.Revision;
                if (update.AllianceRevision <= revision) continue;
                bool next = update.AllianceRevision == revision + 1;
                switch (update.UpdateTypeId)
                {
                    case AllianceWallUpdateTypeId.Add:
                        AddMessage(update.Message, next);
                        break;
                    case AllianceWallUpdateTypeId.Edit:
                        EditMessage(update.Message);
                        if (next) Alliance.GameData.ChangeRevision();
                        break;
                    case AllianceWallUpdateTypeId.Delete:
                        DeleteMessage(update.MessageId, next);
                        break;
                    case AllianceWallUpdateTypeId.HelpSent:
                        AllianceWallMessage message = GetMessage(update.MessageId);
                        if (message != null)
                        {
                            message.State = update.State;
                            if (update.MessageRevision != null) message.Revision = (int) update.MessageRevision.Value;
                            MessageChanged.Enqueue(message.Id);
                        }
                        if (next) Alliance.GameData.ChangeRevision();
                        break;
                }
            }
        }
    }
}
