/*
 * Common fields of game server responses: refresh timeouts in milliseconds, refresh results,
 * quests, daily event data, server time, user revision, normalization time and user game data.
 * ResponseDto<T> adds the command result under "o".
 */
using System;
using System.Collections.Generic;
using Assets.Model.Base.Gameplay.Users.Data;
using Assets.Model.Base.Gameplay.Users.Notes;
using Assets.Model.Base.Gameplay.Quests.Data;
using Assets.Model.Base.Gameplay.Quests.DailyEvents.Data;
using Json;

namespace Assets.Model.Base.Network.GameServer.Dto
{
    public class ResponseDto
    {
        [JsonAttribute("e")]
        public long                                  RefreshTimeoutMs;
        [JsonAttribute("f")]
        public long                                  RefreshUserNoteTimeoutMs;

        [JsonAttribute("r")]
        public RefreshResultsDto                     RefreshResults;
        /// <summary>
        /// The nested "n" is scoped to this object and is distinct from the top-level "n"
        /// normalization time.
        /// </summary>
        public class RefreshResultsDto
        {
            [JsonAttribute("n")]
            public  List<UserNote>                   UserNotes;
        }

        [JsonAttribute("q")]
        public List<Quest>                           Quests;

        [JsonAttribute(".d")]
        public DailyEventData                        DailyEventData;

        /// <summary>
        /// Explicitly starts at DateTime.MinValue.
        /// </summary>
        [JsonAttribute("t")]
        public DateTime         ServerTime = DateTime.MinValue;
        [JsonAttribute("v")]
        public long             UserRevision;
        /// <summary>
        /// The top-level "n" key; see RefreshResultsDto for the nested one.
        /// </summary>
        [JsonAttribute("n")]
        public DateTime?        UserNormalizationTime;
        [JsonAttribute("g")]
        public UserGameData     UserGameData;
    }

    public class ResponseDto<T> : ResponseDto
    {
        [JsonAttribute("o")]
        public T                Value;
    }
}
