/*
 * The alliance refresh request that AllianceWrapper.UpdateAlliance issues at most once per 30 s
 * window. It is sent without HTTP retry, and failures are dropped.
 */
using Assets.Model.Base.Common.Analytics;
using Assets.Model.Base.Network.GameServer;
using Assets.Model.Base.Network.GameServer.Dto;

namespace Assets.Model.Base.Gameplay.Alliances.Commands
{
    public class AllianceRefreshCmd : AllianceCmd
    {
        public AllianceRefreshCmd()
        {
            AllowHttpRetry = false;
            EventCategory = EventCategory.None;
            Init("Alliance.Refresh");
        }

        protected override void OnError(FaultDto faultDto)
        {
            // Silently ignore
        }
    }
}
