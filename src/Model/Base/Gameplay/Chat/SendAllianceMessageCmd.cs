/*
 * Sends an alliance-wide message through the Alliance.SendMessage server command, with the text
 * and the member ranks that should receive it. On success the user's alliance message data takes
 * the daily sent counters from the server's reply, and is created with the current normalization
 * time if it did not exist.
 */
using System.Collections.Generic;

using Assets.Model.Base.Common.Analytics;
using Assets.Model.Base.Gameplay.Alliances.Data;
using Assets.Model.Base.Network.GameServer;
using Json;

namespace Assets.Model.Base.Gameplay.Chat
{
    public class SendAllianceMessageCmd : AllianceCmd<SendAllianceMessageCmd.Input, SendAllianceMessageCmd.Output>
    {
        public SendAllianceMessageCmd(string message, List<int> ranks = null)
            : base()
        {
            // Only a null list falls back to the six default ranks; an empty list passed in stays
            // empty.
            ranks = ranks ?? new List<int>
            {
                (int) AllianceMemberRankId.Guardian,
                (int)AllianceMemberRankId.Deputy,
                (int)AllianceMemberRankId.Elder,
                (int)AllianceMemberRankId.MangamentMaster,
                (int)AllianceMemberRankId.Master,
                (int)AllianceMemberRankId.Leader,
            };

            EventCategory = EventCategory.Social;
            Init("Alliance.SendMessage", new Input{ Text = message, Ranks = ranks });
        }

        protected override void OnOkPartial(Output output)
        {
            using (var userContext = AppModel.EditUser())
            {
                // MessageSentDate is set only when the data is first created; existing data keeps
                // its date.
                if (userContext.Alliance.Message == null)
                {
                    userContext.Alliance.Message = new AllianceMessageData
                    {
                        MessageSentDate = userContext.Normalization.Time
                    };
                }

                // The counters are replaced with the server's values, not added to.
                userContext.Alliance.Message.LeaderDailyMessagesSent = output.LeaderDailyMessagesSent;
                userContext.Alliance.Message.DeputiesDailyMessagesSent = output.DeputiesDailyMessagesSent;
            }
        }

        public class Input
        {
            [Json("t")]
            public string Text;
            [Json("r")]
            public List<int> Ranks;
        }

        public class Output
        {
            [Json("l")]
            public int LeaderDailyMessagesSent;
            [Json("d")]
            public int DeputiesDailyMessagesSent;
        }
    }
}
