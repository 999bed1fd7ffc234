/*
 * Auth-server command named "GetGameServers" that expects a list of UserGameServerDto entries; its
 * start, success and fault hooks only write log lines, so nothing here stores the returned list.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Assets.Model.Base.Common.Logging;
using Assets.Model.Base.Network.AuthServer;
using Assets.Model.Base.Network.GameServer.Dto;
using Json;

namespace Assets.Model.Base.Gameplay.Login
{
    public class GetGameServersCmd : AuthCmd<List<GetGameServersCmd.UserGameServerDto>>
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public GetGameServersCmd()
        {
            this.Init("GetGameServers");
        }

        protected override bool OnStarting()
        {
            GetGameServersCmd.Log.InfoFormat("Fetching game servers list");
            return false;
        }

        protected override void OnOk(List<GetGameServersCmd.UserGameServerDto> result)
        {
            GetGameServersCmd.Log.Info("Received servers list");
        }

        protected override void OnError(FaultDto faultDto)
        {
            GetGameServersCmd.Log.WarnFormat("{0}: ERROR, FaultDto - {1}", new object[] { this.Request.Tag, this.Response.FaultDto.ToString() });
        }

        /// <summary>
        /// One server entry in the returned list. Level is nullable, so a missing level stays null
        /// rather than becoming 0. The last two fields use keys that start with a dot.
        /// </summary>
        public class UserGameServerDto
        {
            [JsonAttribute("i")]
            public int Id;
            [JsonAttribute("n")]
            public string Name;
            [JsonAttribute("u")]
            public string SegmentUrl;
            [JsonAttribute("d")]
            public string DefaultLocale;
            [JsonAttribute("c")]
            public DateTime CreationDate;
            [JsonAttribute("p")]
            public GameServerPopulation Population;
            [JsonAttribute("l")]
            public int? Level;
            [JsonAttribute("a")]
            public string AllianceLogo;
            [JsonAttribute("s")]
            public string SectorName;
            [JsonAttribute(".c")]
            public bool IsCustomLogo;
            [JsonAttribute(".k")]
            public string KingAllianceName;
        }
    }
}
