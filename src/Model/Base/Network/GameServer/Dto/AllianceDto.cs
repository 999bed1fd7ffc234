/*
 * Wire shapes for alliance requests and responses. JsonAttribute maps each member to a short key,
 * and the generic subclasses add a command-specific payload under "o" on top of the common fields.
 */
using Assets.Model.Base.Gameplay.Alliances.Data;
using System.Collections.Generic;
using Json;

namespace Assets.Model.Base.Network.GameServer.Dto
{
    public class AllianceRequestDto
    {
        /// <summary>
        /// Used by AllianceRequest to pick the AllianceNote whose segment is written into the URI.
        /// </summary>
        [JsonAttribute("i")]
        public long  AllianceId;
        [JsonAttribute("r")]
        public long  KnownAllianceRevision;
    }

    public class AllianceRequestDto<T> : AllianceRequestDto
    {
        [JsonAttribute("o")]
        public T Value;
    }

    public class AllianceResponseDto
    {
        /// <summary>
        /// Timeouts are in milliseconds, as the Ms suffix and long type carry them.
        /// </summary>
        [JsonAttribute("e")]
        public long                             RefreshTimeoutMs;
        [JsonAttribute("f")]
        public long                             RefreshUserNoteTimeoutMs;
        [JsonAttribute("n")]
        public string                           Name;
        [JsonAttribute("d")]
        public AllianceGameData                 AllianceGameData;
        [JsonAttribute("w")]
        public KnownAllianceData                KnownAllianceData;
        [JsonAttribute("m")]
        public Dictionary<long, AllianceUserTroopsStats> UserTroopsStats;
        [JsonAttribute("b")]
        public Dictionary<long, AllianceUserTroopsStats> UserTroopsStatsLastWeek;
        [JsonAttribute("z")]
        public Dictionary<long, Dictionary<long, AllianceUserTroopsStats>> TowerUnitsStats;
    }

    public class AllianceResponseDto<T> : AllianceResponseDto
    {
        /// <summary>
        /// Filled only when the response type parameter is not Void; see AllianceResponse.OnJsonOk.
        /// </summary>
        [JsonAttribute("o")]
        public T    Value;
    }
}
