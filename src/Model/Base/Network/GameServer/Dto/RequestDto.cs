/*
 * Common fields sent with game requests. They carry what the client already knows (user revision,
 * server time, quest ids and revisions, a daily events hash) along with client-side changes and
 * reads to report (message and wall removals and read marks, settings, favorites, opened boxes,
 * tutorial steps, trigger events). Nullable members can be left unset independently of the others.
 * RequestDto<T> adds the command payload under "o".
 */
using Assets.Model.Base.Gameplay.Chat;
using System;
using System.Collections.Generic;
using Assets.Model.Base.Gameplay.Misc;
using Assets.Model.Base.Gameplay.Misc.Treasures;
using Assets.Model.Base.Gameplay.SectorScene;
using Assets.Model.Base.Gameplay.Users.Data;
using Assets.Model.Base.Gameplay.Quests.Data;
using Assets.Model.Base.Gameplay.Triggers.Data;
using Json;

namespace Assets.Model.Base.Network.GameServer.Dto
{
    public class RequestDto
    {
        [JsonAttribute("r")]
        public long                                  KnownUserRevision;

        [JsonAttribute("t")]
        public DateTime                              KnownServerTime;

        /// <summary>
        /// Quest ids and per-quest revisions use separate keys, "q" and ".r"; keys with a leading
        /// dot are distinct from their plain letters.
        /// </summary>
        [JsonAttribute("q")]
        public List<int>                             KnownQuestIds;
        [JsonAttribute(".r")]
        public Dictionary<int, int>                  KnownQuestsRevById;

        [JsonAttribute(".e")]
        public int?                                  KnownDailyEventsHash;

        [JsonAttribute("n")]
        public RefreshRequestsDto                    RefreshRequests;
        /// <summary>
        /// This nested object has its own key scope, so its "n" does not clash with the outer "n"
        /// that holds it.
        /// </summary>
        public class RefreshRequestsDto
        {
            [JsonAttribute("n")]
            public bool                              RefreshKnownUserNotes;
        }

        [JsonAttribute("z")]
        public IEnumerable<long>                     MessagesRemoveIds;

        [JsonAttribute("m")]
        public IEnumerable<long>                     MessagesMarkAsReadIds;
        [JsonAttribute("y")]
        public IEnumerable<int>                      GlobalMessagesMarkAsReadIds;

        /// <summary>
        /// The three loss thresholds use separate keys for own sector, tower and reinforcement
        /// reports.
        /// </summary>
        [JsonAttribute("l")]
        public int?                                  BattleReportOwnSectorLossesThreshold;
        [JsonAttribute("tl")]
        public int?                                  BattleReportTowerLossesThreshold;
        [JsonAttribute("rl")]
        public int?                                  BattleReportReinforcementLossesThreshold;
        [JsonAttribute("c")]
        public bool?                                 IgnoreSuccessIntelligenceDefense;
        [JsonAttribute("x")]
        public bool?                                 IgnoreSuccesTowerGuardDefense;

        [JsonAttribute("b")]
        public List<OpenTreasureBoxDto>              OpenBoxDtos;
        [JsonAttribute("k")]
        public FavoriteUser[]                        FavoriteUsers;
        [JsonAttribute("s")]
        public UserGameSettings                      UpdatedSettings;
        [JsonAttribute("w")]
        public UserChatSettings                      UpdatedChatSettings;

        /// <summary>
        /// Session start time and in-game time in milliseconds, both optional.
        /// </summary>
        [JsonAttribute("u")]
        public DateTime?                             CurrentUserSessionStartTime;
        [JsonAttribute("g")]
        public long?                                 CurrentUserSessionInGameTimeMs;

        [JsonAttribute("e")]
        public List<ClickedBuildingInfo>             ClickedResourceBuildingIds;

        [JsonAttribute("j")]
        public bool                                  IsForceRefresh;

        [JsonAttribute("p")]
        public int[]                                 ReadQuestIds;

        [JsonAttribute(".w")]
        public List<long>                            ReadWallMessages;
        [JsonAttribute(".d")]
        public List<long>                            DeleteWallMessages;

        [JsonAttribute(".t")]
        public List<UserTutorialState>               TutorialSteps;

        [JsonAttribute(".l")] 
        public List<TriggerEvent>                    TriggerClientEvents;

        [JsonAttribute("km")]
        public List<int>                             ReadKayakoTicketIds;
    }

    public class RequestDto<T> : RequestDto
    {
        /// <summary>
        /// Command payload; it shares the "o" key with the other generic dtos.
        /// </summary>
        [JsonAttribute("o")]
        public T                                     Value;
    }
}
