using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Model.Base.Common.Logging;
using System.Reflection;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Normalization;
using Assets.Model.Base.Gameplay.Users.Notes;
using Assets.Model.Base.Network.GameServer.Dto;
using Assets.Dependencies.Utility;

namespace Assets.Model.Base.Network.GameServer.Managers
{
    /// <summary>
    ///  Обработчик модификации данных пользователя, передаваемых в каждом запросе. Создает и модифицирует
    ///  DTO для передачи на сервер. Обрабатывает данные, которые возвращяются сервером.
    /// </summary>
    public class RequestResponseManager
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public long KnownUserNotesRefreshTimeoutMs;

        public DateTime KnownUserNotesLastUpdateTime;

        volatile bool _fullRefresh;

        /// <summary>
        /// Триггер полного обновления при следующем запросе
        /// </summary>
        public void SetFullRefresh()
        {
            _fullRefresh = true;
        }

        /// <summary>
        /// Инициализирует данные DTO, передающие состояние клиента в рамках запроса. Параметризует
        /// запрос списком операций, производимых клиентом, таких как, например, завершенные обучения,
        /// открытие артефактов и др.
        /// </summary>
        /// <param name="dto">DTO которую необходимо инициализировать</param>
        public void InitRequestDto(RequestDto dto)
        {
            using (var user = AppModel.EditUser())
            {
                var now = AppModel.ServerTime.UtcNow;

                dto.KnownUserRevision = user.Revision;
                dto.KnownServerTime = now;

                if (IsRefreshKnownUserNotesNeeded(now))
                {
                    // Set when the request is built, not when the reply arrives, so the next
                    // requests do not ask again while this one is in flight.
                    KnownUserNotesLastUpdateTime = now;
                    dto.RefreshRequests = new RequestDto.RefreshRequestsDto { RefreshKnownUserNotes = true };
                }

                // The Purge calls take pending local actions out of the model and put them into
                // the request; UndoRequestDto gives them back if the request fails.
                dto.MessagesMarkAsReadIds = user.Messages.PurgeReadMessages();
                dto.MessagesRemoveIds = user.Messages.PurgeDeletedMessages();
                dto.GlobalMessagesMarkAsReadIds = user.Messages.PurgeReadGlobalMessages();

                dto.BattleReportOwnSectorLossesThreshold = user.Messages.PurgeReportOwnSectorLossesThreshold();
                dto.BattleReportReinforcementLossesThreshold = user.Messages.PurgeReportReinforcementLossesThreshold();
                dto.BattleReportTowerLossesThreshold = user.Messages.PurgeReportTowerLossesThreshold();
                dto.IgnoreSuccessIntelligenceDefense = user.Messages.PurgeIgnoreSuccessIntelligenceDefense();
                dto.IgnoreSuccesTowerGuardDefense = user.Messages.PurgeIgnoreSuccesTowerGuardDefense();

                dto.OpenBoxDtos = user.Treasure.PurgeClickedBoxes();
                dto.ClickedResourceBuildingIds = user.Sector.PurgeClickedBuildings();

                dto.KnownQuestIds = user.Quests.GetKnownQuestsIds();
                dto.KnownQuestsRevById = user.Quests.GetKnownQuestsRevById();

                dto.FavoriteUsers = user.KnownUsers.GetChangedFavoriteUsers();

                dto.UpdatedSettings = user.GameSettings.GetIfDirty();

                // user session data
                dto.CurrentUserSessionStartTime = AppModel.Advertising.SessionStartTime;
                if (AppModel.Advertising.SessionStartTime != null)
                {
                    dto.CurrentUserSessionInGameTimeMs =
                        (long)(AppModel.ServerTime.UtcNow - AppModel.Advertising.SessionStartTime.Value).TotalMilliseconds;
                }

                // daily events hash
                dto.KnownDailyEventsHash = AppModel.DailyEvents.HashCode;

                dto.ReadQuestIds = user.Quests.GetMarkedAsReadQuestIds();

                dto.TutorialSteps = user.Experience.PurgeTutorialSteps();

                if (user.Alliance.Initialized)
                {
                    dto.ReadWallMessages = user.Alliance.Wall.PurgeReadMessaged();
                    dto.DeleteWallMessages = user.Alliance.Wall.PurgeDropReadMessaged();
                }

                dto.ReadKayakoTicketIds = user.CommonData.GetMarkedAsReadTicketIds();
                // The flag is not cleared here; only a response carrying full user data clears it.
                dto.IsForceRefresh = _fullRefresh;

                // An empty event list is sent as null.
                dto.TriggerClientEvents = AppModel.Triggers.PopEvents(user).MakeNullIfEmpty();
            }
        }



        /// <summary>
        /// Обработка данных, переданных с сервера. Если данные невалидные, возвращает false. 
        /// Следует перезагрузить полностью состояние клиента.
        /// </summary>
        /// <param name="dto">DTO, полученное с сервера</param>
        /// <returns>True, если новые данные получены успешно, false - в случает невалидности</returns>
        public bool ProcessResponseDto(ResponseDto dto)
        {
            // App is leaving, let logout cmd proceed
            if (!AppModel.IsActive || dto == null)
            {
                return true;
            }

            // Server time is reset on every response so that local drift never builds up past one
            // round trip.
            AppModel.ServerTime.UtcNow = dto.ServerTime;

            // The server timeout is in milliseconds and the setting is in whole seconds; for
            // example 90500 ms becomes 90 s.
            AppModel.Settings.GameServer.UserRefreshTimeoutSec = (int)(dto.RefreshTimeoutMs / 1000);
            KnownUserNotesRefreshTimeoutMs = dto.RefreshUserNoteTimeoutMs;

            if (dto.RefreshResults != null && dto.RefreshResults.UserNotes != null)
            {
                AppModel.UserNotes.Update(dto.RefreshResults.UserNotes);
                KnownUserNotesLastUpdateTime = dto.ServerTime;
            }
            AppModel.DailyEvents.UpdateDailyEventData(dto.DailyEventData);

            using (var user = AppModel.EditUser())
            {
                if (dto.Quests != null)
                {
                    user.Quests.Update(dto.Quests);
                }

                // A forced refresh counts only when the response actually carries full game data;
                // otherwise the flag stays set and the next request asks again.
                var isFullRefresh = _fullRefresh && dto.UserGameData != null;

                // Do full refresh as we have a new information
                if ((dto.UserRevision != 0 && user.Revision < dto.UserRevision) || isFullRefresh)
                {
                    if (dto.UserGameData == null)
                    {
                        // When the partial update reports a change, the user is normalized and
                        // false is returned, so the caller does not treat the response as a full
                        // refresh.
                        if (user.RawGameData.UpdateOnPartialUserRefresh(dto.UserRevision, dto.UserNormalizationTime))
                        {
                            AppModel.NormalizeUser();

                            return false;
                        }
                    }
                    else
                    {
                        // Cleared only here, after full data has arrived, so a forced refresh
                        // survives failed or partial responses.
                        _fullRefresh = false;

                        user.UpdateOnFullUserRefresh(dto.UserGameData);
                        // Pending local actions were purged into the request but are not yet in
                        // the fresh server data, so they are laid over it again.
                        ApplyRequestChanges(user);
                        AppModel.UserNotes.Update(user, dto.UserGameData);
                    }

                    AppModel.NormalizeUser();
                    LoadNotes(user);

                    Log.Warn("Full User Refresh");
                }
            }

            return true;
        }

        /// <summary>
        /// Переносит действия пользователя, передаваемые в запросе, непосредственно на данные об игровом персонаже.
        /// </summary>
        public void ApplyRequestChanges(UserEditContext user)
        {
            user.Messages.ApplyReadMessages();
            user.Messages.ApplyDeletedMessages();
            user.Messages.ApplyReadGlobalMessages();
            user.Sector.ApplyClickedBuildings();
            user.Treasure.ApplyClickedBoxes();
            user.GameSettings.ApplySettings();
            user.Quests.ApplyReadQuests();
            user.Experience.ApplyTutorialSteps();
            user.CommonData.ApplyMarkedAsReadTicketIds();

            if (user.Alliance.Initialized)
            {
                user.Alliance.Wall.ApplyReadMessages();
            }
        }


        /// <summary>
        /// Отмена изменений, переданных с сервера. Вызывается при неудачном выполнении запроса.
        /// </summary>
        /// <param name="dto">DTO запроса, изменения в котором необходимо отменить</param>
        public void UndoRequestDto(RequestDto dto)
        {
            // App is leaving, let logout cmd proceed
            if (!AppModel.IsActive || dto == null)
            {
                return;
            }

            using (var user = AppModel.EditUser())
            {
                if (dto.MessagesMarkAsReadIds != null)
                {
                    user.Messages.UndoPurgeReadMessages(dto.MessagesMarkAsReadIds);
                }
                if (dto.MessagesRemoveIds != null)
                {
                    user.Messages.UndoPurgeDeletedMessages(dto.MessagesRemoveIds);
                }
                if (dto.OpenBoxDtos != null)
                {
                    user.Treasure.UndoPurgeClickedBoxes(dto.OpenBoxDtos);
                }
                if (dto.ClickedResourceBuildingIds != null)
                {
                    user.Sector.UndoPurgeClickedBuildings(dto.ClickedResourceBuildingIds);
                }
                if (dto.GlobalMessagesMarkAsReadIds != null)
                {
                    user.Messages.UndoPurgeReadGlobalMessages(dto.GlobalMessagesMarkAsReadIds);
                }
                if (dto.FavoriteUsers != null)
                {
                    user.KnownUsers.UndoPurgeModifiedUsers(dto.FavoriteUsers);
                }
                if (dto.TutorialSteps != null)
                {
                    user.Experience.UndoPurgeTutorialSteps(dto.TutorialSteps);
                }
                if (dto.ReadKayakoTicketIds != null)
                {
                    user.CommonData.UndoGetMarkedAsReadTicketIds(dto.ReadKayakoTicketIds);
                }
                // Wall actions are only returned when the alliance is initialized, matching the
                // condition under which they were taken out.
                if (user.Alliance.Initialized)
                {
                    if (dto.ReadWallMessages != null)
                    {
                        user.Alliance.Wall.UndoPurgeReadMessages(dto.ReadWallMessages);
                    }
                    if (dto.DeleteWallMessages != null)
                    {
                        user.Alliance.Wall.UndoPurgeDroppedMessages(dto.DeleteWallMessages);
                    }
                }
            }
        }

        /// <summary>
        /// Запрашивает с сервера данные об других пользователях, необходимые для взаимодействия
        /// с ними в рамках игры (просмотр включенных в замок пользователя информации и другие).
        /// Запрос выполняется уже вне транзакции изменения данных на клиенте.
        /// </summary>
        /// <param name="user"></param>
        void LoadNotes(UserEditContext user)
        {
            // Ids of users, alliances and towers, whose notes are not in the cache
            List<long> unknownUserIds = user.KnownUsers.GetKnownUserIds().Where(userId => !AppModel.UserNotes.Contains(userId)).ToList();
            List<long> unknownAllianceIds = user.KnownUsers.GetKnownAllianceIds().Where(allianceId => !AppModel.AllianceNotes.Contains(allianceId)).ToList();
            List<long> unknownLocationIds = user.KnownUsers.GetKnownLocationIds().Where(towerId => !AppModel.LocationNotes.Contains(towerId)).ToList();

            // Load them
            if (unknownUserIds.Count > 0 || unknownAllianceIds.Count > 0 || unknownLocationIds.Count > 0)
            {
                var cmd = new GetNotesCmd(unknownUserIds, unknownAllianceIds, unknownLocationIds, true, true, true);
                cmd.Execute();
            }
        }

        bool IsRefreshKnownUserNotesNeeded(DateTime now)
        {
            // If the clock went backwards, for example after a new server time arrived, the notes
            // are refreshed rather than waiting on a negative interval.
            if (now < KnownUserNotesLastUpdateTime)
            {
                return true;
            }

            var timeDiff = new TimeSpan(now.Ticks - KnownUserNotesLastUpdateTime.Ticks);

            // A timeout of zero or less makes every request ask for a notes refresh.
            return timeDiff.TotalMilliseconds >= KnownUserNotesRefreshTimeoutMs;
        }

        /// <summary>
        /// Removes the given ids from the list, then requests notes for the ids that remain, if
        /// any.
        /// </summary>
        static void UpdateKnownUserIds(IEnumerable<long> prevUserIds, List<long> knownUserIds)
        {
            foreach (var prevUserId in prevUserIds)
            {
                knownUserIds.Remove(prevUserId);
            }

            if (knownUserIds.Count > 0)
            {
                var cmd = new UserGetNotesCmd(knownUserIds);
                cmd.Execute();
            }
        }
    }
}
