/*
 * Describes one alliance wall change carried in a chat message's WallUpdate field: the alliance
 * and its revision, the wall message and its revision, and the message's new content and state.
 */
using Assets.Model.Base.Gameplay.Alliances.Data;
using Json;

namespace Assets.Model.Base.Gameplay.Chat.Data
{
    public class AllianceWallUpdateMsg
    {
        [Json("u")]
        public AllianceWallUpdateTypeId UpdateTypeId;

        [Json("l")]
        public long AllianceId;

        [Json("a")]
        public long AllianceRevision;

        [Json("i")]
        public long MessageId;

        [Json("r")]
        public long? MessageRevision;

        [Json("m")]
        public AllianceWallMessage Message;

        [Json("s")]
        public WallMessageState State;
    }
}
