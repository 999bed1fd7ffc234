/*
 * Turns game messages into the short, localized texts and small summaries that an advisers' report
 * list shows. GetReportText switches on the message type. Battle results go through
 * GetBattleMessage, which works out the viewer's role in the fight and hands off to one of several
 * template pickers. Those pickers fill localization keys with names from the helpers further down,
 * which read the shared AppModel note tables and StaticData. GetNotes, GetAttackerNotes and
 * GetDefenderNotes apply the same viewer-and-role rules to choose which user, location or raid
 * note a row shows. GetMilitaryDetails keeps its results in a process-wide static dictionary keyed
 * by message id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Model.Base;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Achievements;
using Assets.Model.Base.Gameplay.Alliances.Data;
using Assets.Model.Base.Gameplay.Alliances.Notes;
using Assets.Model.Base.Gameplay.Locations.Notes;
using Assets.Model.Base.Gameplay.Messages.Data;
using Assets.Model.Base.Gameplay.Raids.Data;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Static.Data;
using Assets.Model.Base.Gameplay.Troops;
using Assets.Model.Base.Gameplay.Units;
using Assets.Model.Base.Gameplay.Users.Notes;

namespace Assets.ViewModel.Base.Forms.Advisers.AdvisersReportsItems
{
    /// <summary>
    /// Stateless apart from the MilitaryReportDetailses cache. Throughout, a negative user id is
    /// looked up in AppModel.LocationNotes by its absolute value, and a non-negative one in
    /// AppModel.UserNotes.
    /// </summary>
    public static class AdvisersReportHelper
    {
        /// <summary>
        /// Cache of computed details keyed by Message.Header.Id. Entries are only added, so a
        /// message's state is worked out once and reused on every later call with the same id.
        /// </summary>
        private static readonly Dictionary<long, MilitaryDetails> MilitaryReportDetailses = new Dictionary<long, MilitaryDetails>();

        /// <summary>
        /// Returns the cached details for the message id if present; otherwise computes the state,
        /// stores it and returns the stored copy. The user argument does not take part in the
        /// computation, so a cached entry is returned whatever user is passed.
        /// </summary>
        public static MilitaryDetails GetMilitaryDetails(UserReadContext user, Message message)
        {
            if (MilitaryReportDetailses.ContainsKey(message.Header.Id))
                return MilitaryReportDetailses[message.Header.Id];

            MilitaryReportItemContext.States state;
            string rightValue = string.Empty;
            string leftValue = string.Empty;

            // Only BattleResult messages get Victory or Defeat, through GetWonState, which throws
            // if the body has no BattleResult. Every other type is recorded as None.
            if (message.Body.TypeId == MessageTypeId.BattleResult)
                state = GetWonState(message) ? MilitaryReportItemContext.States.Victory : MilitaryReportItemContext.States.Defeat;
            else
                state = MilitaryReportItemContext.States.None;

            // Add runs only after the ContainsKey check above, so a duplicate key cannot reach
            // this line unless another caller inserts the same id in between.
            MilitaryReportDetailses.Add(message.Header.Id, new MilitaryDetails
            {
                State = state,
                RightValue = rightValue,
                LeftValue = leftValue
            });

            return MilitaryReportDetailses[message.Header.Id];
        }

        /// <summary>
        /// Builds one line of report text for any supported message type. Types without a case, and
        /// cases whose conditions are not met, return an empty string rather than null.
        /// </summary>
        public static string GetReportText(Message message)
        {
            string reportLocText = string.Empty;

            switch (message.Body.TypeId)
            {
                case MessageTypeId.RaidLocationAdded:
                    reportLocText = Localizer.Instance.Localize("tools-MessagesUIManager_MessageInfo24");
                    break;
                case MessageTypeId.TechnologyResearched:
                    // A null TechnologyLevel yields no text. Level 1 or lower uses the "research
                    // completed" key. Anything higher uses the upgrade key with the level as an
                    // argument, so level 3 produces the upgrade text with 3 in it.
                    if (message.Body.TechnologyLevel != null)
                    {
                        if (message.Body.TechnologyLevel <= 1)
                        {
                            reportLocText = Localizer.Instance.Localize("tools-adviserReports-technology_researchСompleted", GetTechName(message));
                        }
                        else
                        {
                            reportLocText = Localizer.Instance.Localize("tools-adviserReports-technology_upgradeСompleted", GetTechName(message), message.Body.TechnologyLevel);
                        }
                    }
                    break;
                case MessageTypeId.DrawingPartResearched:
                    // The inner Localize call builds the part label from GetTechPartName, which
                    // shifts the zero-based part index by one. That label is then passed as the
                    // second argument of the outer template.
                    reportLocText = Localizer.Instance.Localize("tools-adviserReports-drawingPart_partReceived", GetTechName(message), Localizer.Instance.Localize("tools-adviserReports-drawingPart_partNumber", GetTechPartName(message)));
                    break;
                case MessageTypeId.DrawingPartArrived:
                    // Both ends of the transfer must be known. The note shown is the other party:
                    // if the current user received the part, the sender is named with
                    // MessageInfo15; otherwise the receiver is named with MessageInfo14. A missing
                    // note or name leaves the text empty.
                    if (message.Body.UserIdTo != null && message.Body.UserIdFrom != null)
                    {
                        bool userIsTo = message.Body.UserIdTo == AppModel.UserId;
                        UserNote userNoteDrawingPart = AppModel.UserNotes[userIsTo ? (long)message.Body.UserIdFrom : (long)message.Body.UserIdTo];
                        string targetParamName = userIsTo ? "tools-MessagesUIManager_MessageInfo15" : "tools-MessagesUIManager_MessageInfo14";
                        if (userNoteDrawingPart != null && userNoteDrawingPart.UserName != null)
                            reportLocText = Localizer.Instance.Localize(targetParamName, GetTechName(message), userNoteDrawingPart.UserName);
                    }
                    break;
                case MessageTypeId.ResourcesArrived:
                    // The detailed texts apply only when the current user is the receiver.
                    // Deliveries to anyone else, or with either end unknown, fall to MessageInfo8
                    // with the counterpart's name.
                    if (message.Body.UserIdTo != null && message.Body.UserIdFrom != null && message.Body.UserIdTo == AppModel.UserId)
                    {
                        // A negative sender id is a location, so UserIdFrom -12 reads
                        // LocationNotes[12]. A missing note, or one carrying MineInfo, gives the
                        // generic MessageInfo6. Otherwise the location's name is used, with
                        // "[location]" if the name is null.
                        if (message.Body.UserIdFrom < 0)
                        {
                            LocationNote fromNote = AppModel.LocationNotes[(long)-message.Body.UserIdFrom];
                            if (fromNote == null || fromNote.MineInfo != null)
                                reportLocText = Localizer.Instance.Localize("tools-MessagesUIManager_MessageInfo6");
                            else
                                reportLocText = Localizer.Instance.Localize("tools-MessagesUIManager_MessageInfo23", fromNote.Name ?? "[location]");
                        }
                        else
                            reportLocText = Localizer.Instance.Localize("tools-MessagesUIManager_MessageInfo7", GetUserName(message));
                    }
                    else
                        reportLocText = Localizer.Instance.Localize("tools-MessagesUIManager_MessageInfo8", GetUserName(message));
                    break;
                case MessageTypeId.AllianceInvited:
                    reportLocText = Localizer.Instance.Localize("tools-MessagesUIManager_MessageInfo18", GetUserName(message), GetAllianceName(message));
                    break;
                case MessageTypeId.AllianceRequestAccepted:
                    reportLocText = Localizer.Instance.Localize("tools-MessagesUIManager_MessageInfo19", GetUserName(message), GetAllianceName(message));
                    break;
                case MessageTypeId.AllianceMemberAdded:
                    // Unlike the other cases, the arguments are inserted with string.Format around
                    // the localized text instead of being passed to Localize.
                    reportLocText = string.Format(Localizer.Instance.Localize("tools-MessagesUIManager_MessageInfo_AllianceMemberAdded"), GetUserName(message));
                    break;
                case MessageTypeId.AllianceRequestDeclined:
                    reportLocText = Localizer.Instance.Localize("tools-MessagesUIManager_MessageInfo20", GetUserName(message), GetAllianceName(message));
                    break;
                case MessageTypeId.AllianceAchievementCompleted:
                    reportLocText = Localizer.Instance.Localize("tools-adviserReports-AllianceAchievementCompleted", GetAllianceAchievementName(message), GetAllianceAchievementLevel(message));
                    break;
                case MessageTypeId.AllianceRemoved:
                    reportLocText = Localizer.Instance.Localize("tools-MessagesUIManager_MessageInfo21", GetUserName(message), GetAllianceName(message));
                    break;
                case MessageTypeId.AllianceMemberDeleted:
                    reportLocText = Localizer.Instance.Localize("tools-MessagesUIManager_MessageInfo_AllianceMemberDeleted", GetUserName(message));
                    break;
                case MessageTypeId.AllianceRankChanged:
                    reportLocText = Localizer.Instance.Localize("tools-MessagesUIManager_MessageInfo22", GetUserName(message), GetAllianceName(message), GetAllianceRank(message));
                    break;
                case MessageTypeId.AllianceMemberRankChanged:
                    reportLocText = Localizer.Instance.Localize("tools-MessagesUIManager_MessageInfo_AllianceMemberRankChanged", GetUserName(message), GetAllianceRank(message));
                    break;
                case MessageTypeId.ReinforcmentArrived:
                    // When the report is viewed for a referenced user (RefUserId set), the wording
                    // depends on whether that user sent or received the reinforcement. Otherwise
                    // it is worded from the current user's side. If neither side matches, the text
                    // stays empty.
                    if (message.Body.UserIdFrom == null || message.Body.UserIdTo == null)
                        reportLocText = "[reinforcements]";
                    else
                    {
                        if (message.Header.RefUserId != null)
                        {
                            if (message.Body.UserIdFrom == message.Header.RefUserId)
                            {
                                reportLocText = Localizer.Instance.Localize(
                                    "tools-MessagesUIManager_MessageInfo3",
                                    GetAllyName(message),
                                    GetSectorPrefix(message),
                                    GetUserName(message));
                            }
                            else if (message.Body.UserIdTo == message.Header.RefUserId)
                            {
                                reportLocText = Localizer.Instance.Localize(
                                    "tools-MessagesUIManager_MessageInfo4",
                                    GetUserName(message),
                                    GetAllyName(message));
                            }
                        }
                        else
                        {
                            // A negative destination is a location, so its name comes from GetName
                            // rather than the user notes. The sender is named directly from
                            // UserIdFrom, not through the counterpart rule used by
                            // GetUserName(Message).
                            if (message.Body.UserIdTo != null && message.Body.UserIdTo < 0)
                                reportLocText = Localizer.Instance.Localize("tools-MessagesUIManager_MessageInfo25", GetUserName(message.Body.UserIdFrom.GetValueOrDefault()), GetName(message, message.Body.UserIdTo.GetValueOrDefault()));
                            else if (message.Body.UserIdFrom == AppModel.UserId)
                                reportLocText = Localizer.Instance.Localize("tools-MessagesUIManager_MessageInfo1", GetSectorPrefix(message), GetUserName(message));
                            else if (message.Body.UserIdTo == AppModel.UserId)
                                reportLocText = Localizer.Instance.Localize("tools-MessagesUIManager_MessageInfo2", GetUserName(message));
                        }
                    }
                    break;
                case MessageTypeId.TroopsSentBack:
                    reportLocText = Localizer.Instance.Localize("tools-MessagesUIManager_MessageInfo5", GetUserName(message));
                    break;
                case MessageTypeId.BattleResult:
                    reportLocText = GetBattleMessage(message);
                    break;
                case MessageTypeId.ClanInvited:
                    reportLocText = Localizer.Instance.Localize("tools-MessagesUIManager_MessageInfo9", GetUserName(message));
                    break;
                case MessageTypeId.ClanAccepted:
                    reportLocText = Localizer.Instance.Localize("tools-MessagesUIManager_MessageInfo10", GetUserName(message));
                    break;
                case MessageTypeId.ClanCancelled:
                    reportLocText = Localizer.Instance.Localize("tools-MessagesUIManager_MessageInfo12", GetUserName(message));
                    break;
                case MessageTypeId.ClanDeclined:
                    reportLocText = Localizer.Instance.Localize("tools-MessagesUIManager_MessageInfo11", GetUserName(message));
                    break;
                case MessageTypeId.MilitaryTextMessage:
                case MessageTypeId.TradeTextMessage:
                case MessageTypeId.DiplomaticTextMessage:
                case MessageTypeId.ScientificTextMessage:
                    // Plain text, trade, diplomatic and scientific messages share one path. A null
                    // result from GetCustomMessage becomes an empty string so that the
                    // space-collapsing loop below can call IndexOf safely.
                    reportLocText = GetCustomMessage(message) ?? string.Empty;
                    break;
            }

            // Collapses runs of spaces, which appear for example where GetSectorPrefix inserts an
            // empty string between words. Each pass replaces non-overlapping pairs, so four spaces
            // become two and then one after two passes. The test is IndexOf > 0, so a pair that
            // starts at the first character does not keep the loop running.
            for (; reportLocText.IndexOf("  ") > 0; reportLocText = reportLocText.Replace("  ", " "))
            {
            }

            return reportLocText;
        }

        /// <summary>
        /// A null result counts as no robbery. Either a robbery result or a raid result marks the
        /// battle as one.
        /// </summary>
        public static bool IsRobbery(BattleResult br)
        {
            if (br == null) return false;
            return br.RobberyResult != null || br.RaidResult != null;
        }

        /// <summary>
        /// True when the battle carries an intelligence result, or when none came back but the
        /// attacker's order was Intelligence, so failed scouting still counts.
        /// </summary>
        public static bool IsIntelligence(BattleResult br)
        {
            if (br == null) return false;
            return br.IntelligenceResult != null ||
                   (br.IntelligenceResult == null && br.AttackerTroopsOrder == TroopsOrderId.Intelligence);
        }

        /// <summary>
        /// A user-type sector with a negative id is a location placed on the map. Only non-negative
        /// ids count as a player's own sector.
        /// </summary>
        public static bool IsUserSector(BattleResult br)
        {
            if (br == null) return false;
            return br.SectorTypeId == MapObjectTypeId.User && br.SectorUserId >= 0;
        }

        /// <summary>
        /// The checks run in order and the first match decides: LocationInfo on the body, then the
        /// absence of a BattleResult, then MineInfo on the result. Only a user-type sector with a
        /// negative id reaches the note lookup, where any known location that is not a tower counts
        /// as a mine.
        /// </summary>
        public static bool IsMineLocation(MessageBody body)
        {
            if (body.LocationInfo != null)
                return true;

            if (body.BattleResult == null)
                return false;

            if (body.BattleResult.MineInfo != null)
                return true;

            if (body.BattleResult.SectorTypeId != MapObjectTypeId.User ||
                body.BattleResult.SectorUserId >= 0)
                return false;

            // SectorUserId is negative here, so negating it gives the positive key of the location
            // note. For example, -7 reads LocationNotes[7].
            LocationNote locationNote = AppModel.LocationNotes[-body.BattleResult.SectorUserId];

            return locationNote != null && !locationNote.IsTower;
        }

        public static bool IsRaidLocation(BattleResult br)
        {
            if (br == null) return false;
            return br.SectorTypeId == MapObjectTypeId.RaidLocation;
        }

        /// <summary>
        /// Same negative-id rule as IsMineLocation, but true only for a known location note flagged
        /// as a tower. An unknown note gives false.
        /// </summary>
        public static bool IsTowerLocation(BattleResult br)
        {
            if (br == null) return false;
            if (br.SectorTypeId != MapObjectTypeId.User || br.SectorUserId >= 0)
                return false;

            LocationNote locationNote = AppModel.LocationNotes[-br.SectorUserId];

            return locationNote != null && locationNote.IsTower;
        }

        /// <summary>
        /// Decides whether the viewer's side won. The viewer is the referenced user when RefUserId
        /// is set and the current user otherwise. Being the attacker or one of the listed
        /// supporters puts the viewer on the attacking side.
        /// </summary>
        public static bool GetWonState(Message message)
        {
            // Both the message and its BattleResult must be non-null; otherwise this throws before
            // any note is read.
            if (message == null) throw new NullReferenceException("Message is null");

            BattleResult br = message.Body.BattleResult;
            if (br == null) throw new NullReferenceException("BattleResul must be not null");

            bool attacker;
            bool supporter;

            long userId = message.Header.RefUserId ?? AppModel.UserId;
            attacker = userId == br.AttackerUserId;
            supporter = br.Supporters != null && br.Supporters.Any(s => s.UserId == userId);
            // The attacking side wins when AttackerWon is true; anyone else, such as the defender,
            // wins when it is false. For example, viewer 5 as a supporter with AttackerWon true
            // gives true, and viewer 5 as neither attacker nor supporter with AttackerWon true
            // gives false.
            return ((attacker || supporter) && br.AttackerWon) || (!attacker && !supporter && !br.AttackerWon);
        }

        /// <summary>
        /// Result of the note lookups. Usually one of UserNote, RaidLocation or LocationNote is
        /// set, and MineInfo and IsShadow add detail for location and hidden attackers.
        /// </summary>
        public struct Notes
        {
            public UserNote UserNote;
            public RaidLocation RaidLocation;
            public LocationNote LocationNote;
            public BattleResult.LocationReportInfo MineInfo;
            public bool IsShadow;

            /// <summary>
            /// True when no note was found and the attacker is not shadowed. MineInfo is not
            /// considered, so a result that has only MineInfo still counts as Morgana.
            /// </summary>
            public bool IsMorgana
            {
                get { return UserNote == null && RaidLocation == null && LocationNote == null && !IsShadow; }
            }
        }


        /// <summary>
        /// Picks the note for the party a report row is about. Non-battle messages use the other
        /// party of the message. Battle messages seen for a referenced user use that user's note.
        /// Other battles use the viewer's opponent, or the raid location involved.
        /// </summary>
        public static Notes GetNotes(Message message)
        {
            if (message == null) throw new NullReferenceException("Message is null");

            var notes = new Notes();

            if (message.Body.TypeId != MessageTypeId.BattleResult)
            {
                long? userId = null;
                // With a referenced user, the chosen id is that user's own id on whichever end of
                // the message it sits. Without one, the id is the end that is not the current
                // user, and ChangedUserId is the fallback.
                if (message.Header.RefUserId != null)
                {
                    if (message.Body.UserIdFrom == message.Header.RefUserId)
                    {
                        userId = message.Body.UserIdFrom;
                    }
                    else if (message.Body.UserIdTo == message.Header.RefUserId)
                    {
                        userId = message.Body.UserIdTo;
                    }
                }
                else
                {
                    if (message.Body.UserIdFrom == AppModel.UserId)
                    {
                        userId = message.Body.UserIdTo;
                    }
                    else if (message.Body.UserIdTo == AppModel.UserId)
                    {
                        userId = message.Body.UserIdFrom;
                    }

                    if (userId == null && message.Body.ChangedUserId != null)
                        userId = message.Body.ChangedUserId;
                }

                // Last fallback is the receiver, so a message with neither end matching the viewer
                // still shows UserIdTo. If that is also null, an empty Notes is returned.
                userId = userId ?? message.Body.UserIdTo;

                if (userId == null)
                    return notes;

                // A negative id selects a location note by its absolute value. For example, From =
                // current user and To = -3 ends in LocationNotes[3].
                if (userId != null && userId < 0)
                {
                    notes.LocationNote = AppModel.LocationNotes[-userId.Value];
                }
                else
                {
                    notes.UserNote = AppModel.UserNotes[userId.Value];
                }
            }
            else if (message.Header.RefUserId != null)
            {
                notes.UserNote = AppModel.UserNotes[message.Header.RefUserId.Value];
            }
            else
            {
                // This branch runs only when RefUserId is null, so isRefUser is false and the
                // viewer is the current user.
                BattleResult br = message.Body.BattleResult;

                bool isRefUser = message.Header.RefUserId != null;
                long? viewerUserId = isRefUser ? message.Header.RefUserId : AppModel.UserId;

                bool attacker = viewerUserId == br.AttackerUserId;
                // Together, sector and otherSectorAttacker are true exactly when the viewer is the
                // attacker. The attacker then sees the sector owner, and anyone else sees the
                // attacker.
                bool sector = br.SectorUserId == br.DefenderUserId && attacker;
                bool otherSectorAttacker = !(br.SectorUserId == br.DefenderUserId) && attacker;

                // For raids the opponent is a raid location from the user's own raid list, matched
                // by the id of the side the viewer is not on. The read context is disposed in the
                // finally block even if the lookup throws.
                if (br.SectorTypeId == MapObjectTypeId.RaidLocation && !isRefUser)
                {
                    UserReadContext user = AppModel.ReadUserOrUseCurrent();
                    try
                    {
                        // FirstOrDefault leaves RaidLocation null when the id is not in the list,
                        // and the caller then sees an empty Notes.
                        notes.RaidLocation =
                            user.Raids.Locations.FirstOrDefault(
                                location => location.Id == (attacker ? br.DefenderUserId : br.AttackerUserId));
                    }
                    finally
                    {
                        if (user != null)
                            user.Dispose();
                    }
                }
                else
                {
                    long locationOrUserId;
                    if (sector || otherSectorAttacker)
                        locationOrUserId = message.Body.BattleResult.SectorUserId;
                    else
                        locationOrUserId = message.Body.BattleResult.AttackerUserId;

                    if (locationOrUserId < 0)
                    {
                        notes.LocationNote = AppModel.LocationNotes[-locationOrUserId];
                    }
                    else
                    {
                        notes.UserNote = AppModel.UserNotes[locationOrUserId];
                    }
                }
            }
            return notes;
        }

        /// <summary>
        /// Builds the note for the attacking side of a battle. The message and its BattleResult
        /// must be non-null. The branches are tried in order: shadow, location attacker, raid
        /// sector, then plain user.
        /// </summary>
        public static Notes GetAttackerNotes(UserReadContext user, Message message)
        {
            if (message == null)
                throw new NullReferenceException("Message is null");

            BattleResult br = message.Body.BattleResult;

            if (br == null)
                throw new NullReferenceException("BattleResul must be not null");

            var notes = new Notes();

            // A shadow attack is hidden only from others. When the current user is the attacker,
            // the normal branches below run and identify them.
            bool isShadow = br.IsShadow != null && br.IsShadow.Value &&
                            br.AttackerUserId != AppModel.UserId;

            if (isShadow)
            {
                notes.IsShadow = true;
            }
            else if (br.AttackerUserId < 0) // Locations
            {
                // A negative attacker id is a location. Its note is kept only if it carries
                // MineInfo.
                LocationNote locationNote = AppModel.LocationNotes[-br.AttackerUserId];

                if (locationNote != null && locationNote.MineInfo != null)
                {
                    notes.LocationNote = locationNote;
                }

                // When both are present, the body's LocationInfo overrides the battle's MineInfo
                // because it is assigned last. GetDefenderNotes gives the battle's MineInfo
                // priority instead.
                if (br.MineInfo != null)
                {
                    notes.MineInfo = br.MineInfo;
                }

                if (message.Body.LocationInfo != null)
                {
                    notes.MineInfo = message.Body.LocationInfo;
                }
            }
            else if (br.SectorTypeId == MapObjectTypeId.RaidLocation)
            {
                // In raids the passed-in user is treated as the attacker unless the raid location
                // is Defensive, where GetDefenderNotes assigns the user instead. An unknown raid
                // location leaves the notes empty.
                RaidLocation raidLocation = user.Raids.Locations.FirstOrDefault(l => l.Id == br.SectorUserId);

                if (raidLocation != null && raidLocation.Type.KindId != RaidLocationKindId.Defensive)
                {
                    notes.UserNote = AppModel.UserNotes[user.Id];
                }
            }
            else // Users
            {
                notes.UserNote = AppModel.UserNotes[br.AttackerUserId];
            }

            return notes;
        }

        /// <summary>
        /// Builds the note for the defending side, from the viewpoint of the referenced user or, if
        /// none, the current user. The message and its BattleResult must be non-null.
        /// </summary>
        public static Notes GetDefenderNotes(UserReadContext user, Message message)
        {
            if (message == null)
                throw new NullReferenceException("Message is null");

            BattleResult br = message.Body.BattleResult;

            if (br == null)
                throw new NullReferenceException("BattleResul must be not null");

            var notes = new Notes();

            long id = message.Header.RefUserId ?? AppModel.UserId;

            // Outside raids, a viewer who is none of sector owner, defender or attacker (for
            // example a supporter) gets their own note on the defender side.
            if (br.SectorTypeId != MapObjectTypeId.RaidLocation &&
                br.SectorUserId != id && br.DefenderUserId != id && br.AttackerUserId != id)
            {
                notes.UserNote = AppModel.UserNotes[id];
            }
            else if (br.DefenderUserId < 0 || br.SectorUserId < 0)
            {
                //Locations
                LocationNote defNote = null;
                // A defender location that is a mine, tower or wonder is shown itself. Otherwise
                // the sector location is shown if it is a tower or wonder. Failing both, the
                // defender is shown as a user.
                defNote = AppModel.LocationNotes[-br.DefenderUserId];

                if (defNote != null && (defNote.IsMine || defNote.IsTower || defNote.IsWonder))
                {
                    notes.LocationNote = defNote;
                }
                else
                {
                    LocationNote sectorNote = null;
                    sectorNote = AppModel.LocationNotes[-br.SectorUserId];

                    if (sectorNote != null && (sectorNote.IsTower || sectorNote.IsWonder))
                        notes.LocationNote = sectorNote;
                    else
                        notes.UserNote = AppModel.UserNotes[br.DefenderUserId];
                }

                // The battle's MineInfo takes priority over the body's LocationInfo, which is the
                // reverse of GetAttackerNotes.
                notes.MineInfo = br.MineInfo ?? message.Body.LocationInfo;
            }
            else if (br.SectorTypeId == MapObjectTypeId.RaidLocation && user.Raids != null && user.Raids.Locations != null)
            {
                //Raids
                RaidLocation raidLocation = user.Raids.Locations.FirstOrDefault(l => l.Id == br.SectorUserId);

                // Mirrors GetAttackerNotes: a Defensive raid location puts the passed-in user on
                // the defender side. Any other kind, or an unknown id, leaves the notes empty.
                if (raidLocation != null && raidLocation.Type.KindId == RaidLocationKindId.Defensive)
                {
                    notes.UserNote = AppModel.UserNotes[user.Id];
                }
            }
            else
            {
                notes.UserNote = AppModel.UserNotes[br.DefenderUserId];
            }

            return notes;
        }

        /// <summary>
        /// Chooses the battle wording from the viewer's role. The viewer is the referenced user if
        /// set, else the current user. The role flags are checked in a fixed priority order, and
        /// the winning role's helper picks the localization key.
        /// </summary>
        private static string GetBattleMessage(Message message)
        {
            if (message == null) throw new NullReferenceException("Message is null");

            BattleResult br = message.Body.BattleResult;
            if (br == null) throw new NullReferenceException("BattleResul must be not null");

            long attackerUserId = br.AttackerUserId;
            long defenderUserId = br.DefenderUserId;
            long sectorUserId = br.SectorUserId;

            long? refUserId = message.Header.RefUserId;

            bool wonState = br.AttackerWon;
            TroopsOrderId order = br.AttackerTroopsOrder;

            // isAlly passed to the helpers is isRefUser, so reports viewed for a referenced user
            // use the "ally" templates, which also name the attacker.
            bool isRaidLocation = br != null && br.SectorTypeId == MapObjectTypeId.RaidLocation;
            bool isRefUser = refUserId != null;

            long? viewerUserId = isRefUser ? refUserId : AppModel.UserId;

            /* Attacker */
            bool attacker = viewerUserId == attackerUserId;
            /* Defender */
            bool defender = viewerUserId == defenderUserId;
            /* Sector */
            bool sector = viewerUserId == sectorUserId;
            /* Target */
            bool target = attacker && sectorUserId == defenderUserId;
            /* TargetOccupant */
            bool targetOccupant = attacker && !(sectorUserId == defenderUserId);
            /* SectorDefender */
            bool sectorDefender = defender && sector;
            /* DefenderOccupant */
            bool defenderOccupant = defender && !sector;

            // Raid battles seen by the current user are worded by the raid location's kind:
            // Defensive uses the reinforcement text, any other kind uses the attacker text with
            // ally wording off. If the raid location is not found, execution reaches the exception
            // at the end.
            if (isRaidLocation && !isRefUser)
            {
                RaidLocation raidLocation;

                UserReadContext user = AppModel.ReadUserOrUseCurrent();
                try
                {
                    raidLocation = user.Raids.Locations.FirstOrDefault(location => location.Id == (attacker ? defenderUserId : attackerUserId));
                }
                finally
                {
                    if (user != null)
                        user.Dispose();
                }

                if (raidLocation != null)
                {
                    return raidLocation.Type.KindId == RaidLocationKindId.Defensive
                               ? GetReinforcementMessage(wonState, order, message)
                               : GetAttackerMessage(wonState, false, order, message);
                }
            }
            else
            {
                // The order matters because the flags overlap. For example, a viewer who is
                // attacker with sector == defender is target. An attacker whose sector differs is
                // targetOccupant. A defender who owns the sector is sectorDefender, and one who
                // does not is defenderOccupant. A viewer who is only the sector owner is sector.
                // Anyone else, such as a supporter, gets the reinforcement wording.
                if (target)
                {
                    return GetAttackerMessage(wonState, isRefUser, order, message);
                }
                if (targetOccupant)
                {
                    return GetAttackerOccupantMessage(wonState, isRefUser, order, message);
                }
                if (sectorDefender)
                {
                    return GetDefenderSectorMessage(wonState, isRefUser, order, message);
                }
                if (defenderOccupant)
                {
                    return GetDefenderMessage(wonState, isRefUser, order, message);
                }
                if (sector)
                {
                    return GetSectorUserMessage(wonState, isRefUser, order, message);
                }

                return GetReinforcementMessage(wonState, order, message);
            }

            throw new InvalidOperationException("Report message must be not empty");
        }

        /// <summary>
        /// Display name for a user, location or raid location id. It tries progressively weaker
        /// sources and ends with "[empty]" when none yields a name.
        /// </summary>
        private static string GetName(Message message, long id)
        {
            BattleResult br = message.Body.BattleResult;
            bool isRaidObject = br != null && br.SectorTypeId == MapObjectTypeId.RaidLocation;

            if (isRaidObject)
            {
                // In raid battles the current user is named as a player only when they are not
                // br.RefUserId and not the defender. Every other id is looked up as a raid
                // location and shown as its type name plus localized level.
                if (AppModel.UserId == id && AppModel.UserId != br.RefUserId && br.DefenderUserId != id)
                {
                    UserNote userNote = AppModel.UserNotes[id];

                    if (userNote != null && userNote.UserName != null)
                        return userNote.UserName;
                }
                else
                {
                    RaidLocation raidLocation;

                    UserReadContext user = AppModel.ReadUserOrUseCurrent();
                    try
                    {
                        raidLocation = user.Raids.Locations.FirstOrDefault(location => location.Id == id);
                    }
                    finally
                    {
                        if (user != null)
                            user.Dispose();
                    }

                    // If the raid location or its type name is missing, the code falls through to
                    // the generic lookup below instead of returning.
                    if (raidLocation != null && raidLocation.Type != null && raidLocation.Type.Name != null)
                        return string.Format("{0} {1}", raidLocation.Type.Name, Localizer.Instance.Localize("UnitMapTooltip_level", raidLocation.Level));
                }
            }


            // Negative ids try, in order: the location note's non-empty name, the battle's
            // MineInfo name, the monster skin name for monster attacks, then the body's
            // LocationInfo name. Non-negative ids use the user note name.
            if (id < 0)
            {
                LocationNote locationNote = AppModel.LocationNotes[-id];
                if (locationNote != null && !string.IsNullOrEmpty(locationNote.Name))
                    return locationNote.Name;

                if (br != null)
                {
                    if (br.MineInfo != null && br.MineInfo.Name != null)
                        return br.MineInfo.Name;

                    if (br.MonsterAttackResult != null)
                    {
                        MonsterSkinType skinType = StaticData.Current.MonsterData.GetMonsterSkinType(br.MonsterAttackResult.MonsterSkinTypeId);
                        if (skinType != null && skinType.Name != null)
                            return (string)skinType.Name;
                    }
                }

                if (message.Body.LocationInfo != null)
                    return message.Body.LocationInfo.Name;
            }
            else
            {
                UserNote userNote = AppModel.UserNotes[id];
                if (userNote != null && userNote.UserName != null)
                    return userNote.UserName;
            }

            return "[empty]";
        }

        /// <summary>
        /// A direct TechnologyId wins. Otherwise the technology is found through the drawing part's
        /// type. "[technology]" is returned when neither is present, and also when a direct
        /// technology has a null name.
        /// </summary>
        private static string GetTechName(Message message)
        {
            if (message.Body.TechnologyId != null)
                return (string)StaticData.GetObjectType(message.Body.TechnologyId.Value).Name ?? "[technology]";
            else if (message.Body.DrawingPart != null)
                return (string)StaticData.GetTechnologyForDrawing(message.Body.DrawingPart.TypeId).Name;
            return "[technology]";
        }

        private static string GetTechPartName(Message message)
        {
            // Part is zero-based, so Part 0 is shown as "1".
            return message.Body.DrawingPart != null ? (message.Body.DrawingPart.Part + 1).ToString() : "[technologyPart]";
        }

        /// <summary>
        /// For the three alliance-member message types, ChangedUserId names the affected member
        /// when present. Otherwise the counterpart is used. For example, From = current user 10 and
        /// To = 20 gives 20. A null result throws, and a missing note or name gives "[friend]".
        /// </summary>
        private static string GetUserName(Message message)
        {
            long? userId = message.Body.ChangedUserId;
            if (userId == null || (message.Body.TypeId != MessageTypeId.AllianceMemberRankChanged &&
                    message.Body.TypeId != MessageTypeId.AllianceMemberAdded &&
                    message.Body.TypeId != MessageTypeId.AllianceMemberDeleted))
                userId = message.Body.UserIdFrom == AppModel.UserId ? message.Body.UserIdTo : message.Body.UserIdFrom;
            if (userId == null)
                throw new InvalidOperationException("Unknown user id");
            UserNote userNote = AppModel.UserNotes[(long)userId];
            return userNote != null && userNote.UserName != null ? userNote.UserName : "[friend]";
        }

        /// <summary>
        /// Same fallback as the message overload, but the caller supplies the id directly, so no
        /// counterpart rule is applied.
        /// </summary>
        private static string GetUserName(long userId)
        {
            UserNote userNote = AppModel.UserNotes[userId];
            return userNote != null && userNote.UserName != null ? userNote.UserName : "[friend]";
        }

        private static string GetAllianceName(Message message)
        {
            if (message.Body.AllianceId != null)
            {
                AllianceNote note = AppModel.AllianceNotes[(long)message.Body.AllianceId];
                if (note != null && note.Name != null)
                    return note.Name;
            }
            return "[alliance]";
        }

        private static string GetAllianceRank(Message message)
        {
            // Ranks at or below Nobody are treated as unknown and shown as the placeholder instead
            // of a localized rank name.
            if (message.Body.AllianceRankId != null && message.Body.AllianceRankId > AllianceMemberRankId.Nobody)
                return Localizer.Instance.Localize(AppModel.AllianceMemberRank.GetRankNameKey((AllianceMemberRankId)message.Body.AllianceRankId));

            return "[alliance_rank]";
        }

        /// <summary>
        /// The "ally" is the referenced user the report is viewed for. Without RefUserId, or
        /// without a known name, the placeholder is used.
        /// </summary>
        private static string GetAllyName(Message message)
        {
            if (message.Header.RefUserId != null)
            {
                UserNote userNote = AppModel.UserNotes[(long)message.Header.RefUserId];
                if (userNote != null && userNote.UserName != null)
                    return userNote.UserName;
            }
            return "[ally]";
        }

        /// <summary>
        /// Always empty. Callers still pass it so that template argument positions stay fixed, and
        /// GetReportText collapses the doubled spaces it leaves.
        /// </summary>
        private static string GetSectorPrefix(Message message)
        {
            return string.Empty;
        }

        /// <summary>
        /// Checks run in order: a location firing MissileStrike1 is an unknown player, any other
        /// location attacker or a raid attacker other than the current user is shown under the
        /// Morgana key, and everyone else by user name.
        /// </summary>
        private static string GetAttackerName(Message message)
        {
            BattleResult br = message.Body.BattleResult;
            if (br == null)
                return "[empty]";

            if (br.AttackerUserId < 0 && br.AttackerTroopsOrder == TroopsOrderId.MissileStrike1)
                return Localizer.Instance.Localize("tools-unknownPlayer");

            if (br.AttackerUserId < 0 || (br.SectorTypeId == MapObjectTypeId.RaidLocation && br.AttackerUserId != AppModel.UserId))
                return Localizer.Instance.Localize("forms-formLegend_morgana");

            UserNote userNote = AppModel.UserNotes[br.AttackerUserId];
            return userNote != null && userNote.UserName != null ? userNote.UserName : "[attacker]";
        }

        /// <summary>
        /// A location defender, or the current user defending in a raid they are not the battle's
        /// RefUserId for, is shown under the Morgana key; otherwise the defender's user name is
        /// used.
        /// </summary>
        private static string GetDefenderName(Message message)
        {
            BattleResult br = message.Body.BattleResult;
            if (br == null)
                return "[empty]";

            if (br.DefenderUserId < 0 || (br.SectorTypeId == MapObjectTypeId.RaidLocation && AppModel.UserId == br.DefenderUserId && AppModel.UserId != br.RefUserId))
                return Localizer.Instance.Localize("forms-formLegend_morgana");

            UserNote userNote = AppModel.UserNotes[br.DefenderUserId];

            return userNote != null ? userNote.UserName : "[defender]";
        }

        private static string GetSectorOwnerName(Message message)
        {
            if (message.Body.BattleResult == null)
                return "[empty]";
            return GetName(message, message.Body.BattleResult.SectorUserId);
        }

        /// <summary>
        /// Prefers the defending alliance's name. Failing that, it names the defender when the
        /// defender differs from the sector owner, that is, an occupant. Otherwise it returns the
        /// placeholder.
        /// </summary>
        private static string GetSectorOccupier(Message message)
        {
            if (message.Body.BattleResult == null)
                return "[empty]";

            if (message.Body.BattleResult.DefenderAllianceId != null)
            {
                AllianceNote note = AppModel.AllianceNotes[(long)message.Body.BattleResult.DefenderAllianceId];
                if (note != null)
                    return note.Name;
            }

            if (message.Body.BattleResult.DefenderUserId != message.Body.BattleResult.SectorUserId)
            {
                UserNote user = AppModel.UserNotes[message.Body.BattleResult.DefenderUserId];
                if (user != null)
                    return user.UserName;
            }

            return "[sectorOccupier]";
        }

        /// <summary>
        /// When the sector owner is the attacker or defender and is a player, the owner's user name
        /// is used. Every other case resolves through GetName. The final placeholder is reached
        /// only when that user note has no name.
        /// </summary>
        private static string GetSectorOwnerOrSectorName(Message message)
        {
            if (message.Body.BattleResult == null)
                return "[empty]";
            BattleResult br = message.Body.BattleResult;
            if ((br.SectorUserId == br.AttackerUserId || br.SectorUserId == br.DefenderUserId) && br.SectorUserId >= 0)
            {
                UserNote userNote = AppModel.UserNotes[message.Body.BattleResult.SectorUserId];
                if (userNote != null && userNote.UserName != null)
                    return userNote.UserName;
            }
            else if (br.SectorTypeId == MapObjectTypeId.RaidLocation && br.SectorUserId == br.DefenderUserId || br.SectorUserId < 0)
            {
                return GetName(message, br.SectorUserId);
            }
            else
                return GetName(message, br.SectorUserId);
            return "[sectorOwnerOrSectorName]";
        }

        /// <summary>
        /// Looks the achievement type up in static alliance data and returns its text name, with a
        /// placeholder if the id, type or name is missing.
        /// </summary>
        private static string GetAllianceAchievementName(Message message)
        {
            if (message.Body.AllianceAchievementTypeId != null)
            {
                AllianceAchievementType achievementType = StaticData.Current.AllianceData.GetAchievementType(message.Body.AllianceAchievementTypeId.Value);
                if (achievementType != null && achievementType.TextName != null)
                    return (string)achievementType.TextName;
            }
            return "[allianceAchievement]";
        }

        private static string GetAllianceAchievementLevel(Message message)
        {
            return message.Body.AllianceAchievementLevel.ToString();
        }

        /// <summary>
        /// Only Victory maps to the victory title; every other result value gets the defeat title.
        /// </summary>
        public static string GetBattleResultTypeTitle(MilitaryReportItemContext.Result resultType)
        {
            string locKey = resultType == MilitaryReportItemContext.Result.Victory
                                ? "forms-formAdvisers_messages_messageTitleControl_victory"
                                : "forms-formAdvisers_messages_messageTitleControl_defeat";
            return Localizer.Instance.Localize(locKey);
        }

        /// <summary>
        /// Used when the viewer attacked the sector's owner directly, or for non-defensive raid
        /// locations. Ally wording is chosen before occupier wording, and the argument list changes
        /// with the branch taken.
        /// </summary>
        private static string GetAttackerMessage(bool attackerWon, bool isAlly, TroopsOrderId order, Message message)
        {
            string template = null;

            // An occupier is detected only by the presence of a defending alliance id.
            bool isDefenderOccupier = message.Body.BattleResult.DefenderAllianceId != null;

            switch (order)
            {
                case TroopsOrderId.Occupation:
                    if (isAlly)
                    {
                        template = attackerWon
                                       ? "tools-adviserReports-allyAttackerWonOccupation"
                                       : "tools-adviserReports-allyAttackerLostOccupation";
                    }
                    else if (isDefenderOccupier)
                    {
                        template = attackerWon
                                       ? "tools-MessagesUIManager_attackerOccupiedWonAllianceOccupation"
                                       : "tools-MessagesUIManager_attackerOccupiedLostAllianceOccupation";
                    }
                    else
                    {
                        template = attackerWon
                                       ? "tools-MessagesUIManager_attackerWonOccupation"
                                       : "tools-MessagesUIManager_attackerLostOccupation";
                    }
                    break;
                case TroopsOrderId.Robbery:
                    if (isAlly)
                    {
                        template = attackerWon
                                       ? "tools-adviserReports-allyAttackerWonRobbery"
                                       : "tools-adviserReports-allyAttackerLostRobbery";
                    }
                    else
                    {
                        template = attackerWon
                                       ? "tools-MessagesUIManager_attackerWonRobbery"
                                       : "tools-MessagesUIManager_attackerLostRobbery";
                    }

                    break;
                case TroopsOrderId.Intelligence:
                    if (isAlly)
                    {
                        template = attackerWon
                                       ? "tools-adviserReports-allyAttackerWonIntelligence"
                                       : "tools-adviserReports-allyAttackerLostIntelligence";
                    }
                    else if (isDefenderOccupier)
                    {
                        template = attackerWon
                                       ? "tools-MessagesUIManager_attackerOccupiedWonAllianceIntelligence"
                                       : "tools-MessagesUIManager_attackerOccupiedLostAllianceIntelligence";
                    }
                    else
                    {
                        template = attackerWon
                                       ? "tools-MessagesUIManager_attackerWonIntelligence"
                                       : "tools-MessagesUIManager_attackerLostIntelligence";
                    }
                    break;
                // Missile strikes and monster attacks have a single key each, so attackerWon does
                // not change their wording.
                case TroopsOrderId.MissileStrike1:
                    template = isDefenderOccupier
                                   ? "tools-MessagesUIManager_attackerOccupiedWonAllianceMissileStrike"
                                   : "tools-MessagesUIManager_attackerWonMissileStrike";
                    break;

                case TroopsOrderId.MonsterAttack:
                    template = "forms-monsterReport_AttackMonster";
                    break;
            }

            // Orders without a case here, such as Reinforcement, leave the template null and
            // throw.
            if (string.IsNullOrEmpty(template))
                throw new NullReferenceException("Empty localization key string");

            // Ally templates take attacker name, prefix and owner. Occupier templates take prefix,
            // owner and occupier. The rest take prefix and owner. The keys above must expect the
            // same argument order.
            if (isAlly)
                return Localizer.Instance.Localize(template, GetAttackerName(message), GetSectorPrefix(message),
                                                   GetSectorOwnerName(message));
            if (isDefenderOccupier)
                return Localizer.Instance.Localize(template, GetSectorPrefix(message), GetSectorOwnerName(message),
                                                   GetSectorOccupier(message));

            return Localizer.Instance.Localize(template, GetSectorPrefix(message), GetSectorOwnerName(message));
        }

        /// <summary>
        /// Used when the viewer attacked a sector held by someone other than its owner. Ally texts
        /// name the attacker, the sector owner or sector name, and the occupier. Any order without
        /// a case throws.
        /// </summary>
        private static string GetAttackerOccupantMessage(bool attackerWon, bool isAlly, TroopsOrderId order,
                                                         Message message)
        {
            bool isDefenderOccupier = message.Body.BattleResult.DefenderAllianceId != null;

            switch (order)
            {
                case TroopsOrderId.Reinforcement:
                    if (isAlly)
                    {
                        return Localizer.Instance.Localize(attackerWon ? "tools-adviserReports-allyAttackerOccupiedWonReinforcement" : "tools-adviserReports-allyAttackerOccupiedLostReinforcement", GetAttackerName(message), GetSectorOwnerOrSectorName(message), GetSectorOccupier(message));
                    }

                    // The lost reinforcement text takes no sector prefix, so its arguments start
                    // with the sector owner, while the won text starts with the prefix.
                    return attackerWon ? Localizer.Instance.Localize("tools-MessagesUIManager_attackerOccupiedWonReinforcement", GetSectorPrefix(message), GetSectorOwnerName(message), GetSectorOccupier(message))
                        : Localizer.Instance.Localize("tools-MessagesUIManager_attackerOccupiedLostReinforcement", GetSectorOwnerName(message), GetSectorOccupier(message));
                case TroopsOrderId.Occupation:
                    if (isAlly)
                    {
                        return Localizer.Instance.Localize(attackerWon ? "tools-adviserReports-allyAttackerOccupiedWonOccupation" : "tools-adviserReports-allyAttackerOccupiedLostOccupation", GetAttackerName(message), GetSectorOwnerOrSectorName(message), GetSectorOccupier(message));
                    }

                    return Localizer.Instance.Localize(attackerWon ? isDefenderOccupier
                                                                        ? "tools-MessagesUIManager_attackerOccupiedWonAllianceOccupation"
                                                                        : "tools-MessagesUIManager_attackerOccupiedWonOccupation"
                                                       : isDefenderOccupier
                                                             ? "tools-MessagesUIManager_attackerOccupiedLostAllianceOccupation"
                                                             : "tools-MessagesUIManager_attackerOccupiedLostOccupation", GetSectorPrefix(message), GetSectorOwnerName(message), GetSectorOccupier(message));
                case TroopsOrderId.Robbery:
                    if (isAlly)
                    {
                        return Localizer.Instance.Localize(attackerWon ? "tools-adviserReports-allyAttackerOccupiedWonRobbery" : "tools-adviserReports-allyAttackerOccupiedLostRobbery", GetAttackerName(message), GetSectorOwnerOrSectorName(message), GetSectorOccupier(message));
                    }

                    return Localizer.Instance.Localize(attackerWon ? "tools-MessagesUIManager_attackerOccupiedWonRobbery" : "tools-MessagesUIManager_attackerOccupiedLostRobbery", GetSectorPrefix(message), GetSectorOwnerName(message), GetSectorOccupier(message));
                case TroopsOrderId.Intelligence:
                    if (isAlly)
                    {
                        return Localizer.Instance.Localize(attackerWon ? "tools-adviserReports-allyAttackerOccupiedWonIntelligence" : "tools-adviserReports-allyAttackerOccupiedLostIntelligence", GetAttackerName(message), GetSectorOwnerOrSectorName(message), GetSectorOccupier(message));
                    }

                    return Localizer.Instance.Localize(attackerWon ? isDefenderOccupier
                                                                        ? "tools-MessagesUIManager_attackerOccupiedWonAllianceIntelligence"
                                                                        : "tools-MessagesUIManager_attackerOccupiedWonIntelligence"
                                                       : isDefenderOccupier
                                                             ? "tools-MessagesUIManager_attackerOccupiedLostAllianceIntelligence"
                                                             : "tools-MessagesUIManager_attackerOccupiedLostIntelligence", GetSectorPrefix(message), GetSectorOwnerName(message), GetSectorOccupier(message));

                // Missile strikes have no lost variant here either; the key depends only on
                // whether the defender is an alliance occupant.
                case TroopsOrderId.MissileStrike1:
                    return Localizer.Instance.Localize(isDefenderOccupier
                                                           ? "tools-MessagesUIManager_attackerOccupiedWonAllianceMissileStrike"
                                                           : "tools-MessagesUIManager_attackerOccupiedMissileStrike", GetSectorPrefix(message), GetSectorOwnerName(message), GetSectorOccupier(message));

                default:
                    throw new InvalidOperationException("Unknown TroopsOrderId");
            }
        }

        /// <summary>
        /// Used when the viewer defended a sector they do not own. Ally versions add the defender's
        /// name as a third argument. The others name the attacker and the sector owner or sector
        /// name.
        /// </summary>
        private static string GetDefenderMessage(bool attackerWon, bool isAlly, TroopsOrderId order, Message message)
        {
            bool isDefenderOccupier = message.Body.BattleResult.DefenderAllianceId != null;

            switch (order)
            {
                case TroopsOrderId.Reinforcement:
                    if (isAlly)
                    {
                        return Localizer.Instance.Localize(attackerWon ? "tools-adviserReports-allyDefenderWonReinforcement" : "tools-adviserReports-allyDefenderLostReinforcement", GetAttackerName(message), GetSectorOwnerOrSectorName(message), GetDefenderName(message));
                    }

                    return Localizer.Instance.Localize(attackerWon ? "tools-MessagesUIManager_defenderWonReinforcement" : "tools-MessagesUIManager_defenderLostReinforcement", GetAttackerName(message), GetSectorOwnerOrSectorName(message));
                case TroopsOrderId.Occupation:
                    if (isAlly)
                    {
                        return Localizer.Instance.Localize(attackerWon ? "tools-adviserReports-allyDefenderWonOccupation" : "tools-adviserReports-allyDefenderLostOccupation", GetAttackerName(message), GetSectorOwnerOrSectorName(message), GetDefenderName(message));
                    }

                    return Localizer.Instance.Localize(attackerWon ? isDefenderOccupier
                                                                        ? "tools-MessagesUIManager_defenderWonAllianceOccupation"
                                                                        : "tools-MessagesUIManager_defenderWonOccupation"
                                                       : isDefenderOccupier
                                                             ? "tools-MessagesUIManager_defenderLostAllianceOccupation"
                                                             : "tools-MessagesUIManager_defenderLostOccupation", GetAttackerName(message), GetSectorOwnerOrSectorName(message));
                case TroopsOrderId.Robbery:
                    if (isAlly)
                    {
                        return Localizer.Instance.Localize(attackerWon ? "tools-adviserReports-allyDefenderWonRobbery" : "tools-adviserReports-allyDefenderLostRobbery", GetAttackerName(message), GetSectorOwnerOrSectorName(message), GetDefenderName(message));
                    }

                    return Localizer.Instance.Localize(attackerWon ? "tools-MessagesUIManager_defenderWonRobbery" : "tools-MessagesUIManager_defenderLostRobbery", GetAttackerName(message), GetSectorOwnerOrSectorName(message));
                case TroopsOrderId.Intelligence:
                    if (isAlly)
                    {
                        return Localizer.Instance.Localize(attackerWon ? "tools-adviserReports-allyDefenderWonIntelligence" : "tools-adviserReports-allyDefenderLostIntelligence", GetAttackerName(message), GetSectorOwnerOrSectorName(message), GetDefenderName(message));
                    }

                    return Localizer.Instance.Localize(attackerWon ? isDefenderOccupier
                                                                        ? "tools-MessagesUIManager_defenderWonAllianceIntelligence"
                                                                        : "tools-MessagesUIManager_defenderWonIntelligence"
                                                       : isDefenderOccupier
                                                             ? "tools-MessagesUIManager_defenderLostAllianceIntelligence"
                                                             : "tools-MessagesUIManager_defenderLostIntelligence", GetAttackerName(message), GetSectorOwnerOrSectorName(message));
                case TroopsOrderId.MissileStrike1:
                    return Localizer.Instance.Localize(isDefenderOccupier
                                                           ? "tools-MessagesUIManager_defenderWonAllianceMissileStrike"
                                                           : "tools-MessagesUIManager_defenderWonMissileStrike", GetAttackerName(message), GetSectorOwnerOrSectorName(message));
                default:
                    throw new InvalidOperationException("Unknown TroopsOrderId");
            }
        }

        /// <summary>
        /// Used when the viewer defended their own sector. There is no Reinforcement case, so that
        /// order throws here. Missile strikes use one key regardless of outcome.
        /// </summary>
        private static string GetDefenderSectorMessage(bool attackerWon, bool isAlly, TroopsOrderId order, Message message)
        {
            switch (order)
            {
                case TroopsOrderId.Occupation:
                    if (isAlly)
                    {
                        return Localizer.Instance.Localize(attackerWon ? "tools-adviserReports-allyDefenderSectorWonOccupation" : "tools-adviserReports-allyDefenderSectorLostOccupation", GetAttackerName(message), GetDefenderName(message));
                    }

                    return Localizer.Instance.Localize(attackerWon ? "tools-MessagesUIManager_defenderSectorWonOccupation" : "tools-MessagesUIManager_defenderSectorLostOccupation", GetAttackerName(message));
                case TroopsOrderId.Robbery:
                    if (isAlly)
                    {
                        return Localizer.Instance.Localize(attackerWon ? "tools-adviserReports-allyDefenderSectorWonRobbery" : "tools-adviserReports-allyDefenderSectorLostRobbery", GetAttackerName(message), GetDefenderName(message));
                    }

                    return Localizer.Instance.Localize(attackerWon ? "tools-MessagesUIManager_defenderSectorWonRobbery" : "tools-MessagesUIManager_defenderSectorLostRobbery", GetAttackerName(message));
                case TroopsOrderId.Intelligence:
                    if (isAlly)
                    {
                        return Localizer.Instance.Localize(attackerWon ? "tools-adviserReports-allyDefenderSectorWonIntelligence" : "tools-adviserReports-allyDefenderSectorLostIntelligence", GetAttackerName(message), GetDefenderName(message));
                    }

                    return Localizer.Instance.Localize(attackerWon ? "tools-MessagesUIManager_defenderSectorWonIntelligence" : "tools-MessagesUIManager_defenderSectorLostIntelligence", GetAttackerName(message));
                case TroopsOrderId.MissileStrike1:
                    return Localizer.Instance.Localize("tools-MessagesUIManager_defenderSectorWonMissileStrike", GetAttackerName(message));

                default:
                    throw new InvalidOperationException("Unknown TroopsOrderId");
            }
        }

        /// <summary>
        /// Used when the viewer owns the sector but was neither attacker nor defender. Ally
        /// versions insert the sector owner's name between the attacker and the defender.
        /// </summary>
        private static string GetSectorUserMessage(bool attackerWon, bool isAlly, TroopsOrderId order, Message message)
        {
            switch (order)
            {
                case TroopsOrderId.Reinforcement:
                    if (isAlly)
                    {
                        return Localizer.Instance.Localize(attackerWon ? "tools-adviserReports-allySectorWonReinforcement" : "tools-adviserReports-allySectorLostReinforcement", GetAttackerName(message), GetSectorOwnerName(message), GetDefenderName(message));
                    }

                    return Localizer.Instance.Localize(attackerWon ? "tools-MessagesUIManager_sectorWonReinforcement" : "tools-MessagesUIManager_sectorLostReinforcement", GetAttackerName(message), GetDefenderName(message));
                case TroopsOrderId.Occupation:
                    if (isAlly)
                    {
                        return Localizer.Instance.Localize(attackerWon ? "tools-adviserReports-allySectorWonOccupation" : "tools-adviserReports-allySectorLostOccupation", GetAttackerName(message), GetSectorOwnerName(message), GetDefenderName(message));
                    }

                    return Localizer.Instance.Localize(attackerWon ? "tools-MessagesUIManager_sectorWonOccupation" : "tools-MessagesUIManager_sectorLostOccupation", GetAttackerName(message), GetDefenderName(message));
                case TroopsOrderId.Robbery:
                    if (isAlly)
                    {
                        return Localizer.Instance.Localize(attackerWon ? "tools-adviserReports-allySectorWonRobbery" : "tools-adviserReports-allySectorLostRobbery", GetAttackerName(message), GetSectorOwnerName(message), GetDefenderName(message));
                    }

                    return Localizer.Instance.Localize(attackerWon ? "tools-MessagesUIManager_sectorWonRobbery" : "tools-MessagesUIManager_sectorLostRobbery", GetAttackerName(message), GetDefenderName(message));
                case TroopsOrderId.Intelligence:
                    if (isAlly)
                    {
                        // This ally intelligence pair uses the MessagesUIManager key prefix,
                        // unlike the other ally pairs in this method. The keys must exist under
                        // exactly these names.
                        return Localizer.Instance.Localize(attackerWon ? "tools-MessagesUIManager_allySectorWonIntelligence" : "tools-MessagesUIManager_allySectorLostIntelligence", GetAttackerName(message), GetSectorOwnerName(message), GetDefenderName(message));
                    }

                    return Localizer.Instance.Localize(attackerWon ? "tools-MessagesUIManager_sectorWonIntelligence" : "tools-MessagesUIManager_sectorLostIntelligence", GetAttackerName(message), GetDefenderName(message));

                case TroopsOrderId.MissileStrike1:
                    return Localizer.Instance.Localize("tools-MessagesUIManager_sectorWonMissileStrike", GetAttackerName(message), GetDefenderName(message));

                default:
                    throw new InvalidOperationException("Unknown TroopsOrderId");
            }
        }

        /// <summary>
        /// Fallback wording for viewers with no direct role and for Defensive raid locations. Every
        /// case passes attacker name, prefix and sector owner. Reinforcement orders have no case
        /// and throw.
        /// </summary>
        private static string GetReinforcementMessage(bool attackerWon, TroopsOrderId order, Message message)
        {
            switch (order)
            {
                case TroopsOrderId.Occupation:
                    return Localizer.Instance.Localize(attackerWon ? "tools-MessagesUIManager_reinforcementWonOccupation" : "tools-MessagesUIManager_reinforcementLostOccupation", GetAttackerName(message), GetSectorPrefix(message), GetSectorOwnerName(message));
                case TroopsOrderId.Robbery:
                    return Localizer.Instance.Localize(attackerWon ? "tools-MessagesUIManager_reinforcementWonRobbery" : "tools-MessagesUIManager_reinforcementLostRobbery", GetAttackerName(message), GetSectorPrefix(message), GetSectorOwnerName(message));
                case TroopsOrderId.Intelligence:
                    return Localizer.Instance.Localize(attackerWon ? "tools-MessagesUIManager_reinforcementWonIntelligence" : "tools-MessagesUIManager_reinforcementLostIntelligence", GetAttackerName(message), GetSectorPrefix(message), GetSectorOwnerName(message));
                case TroopsOrderId.MissileStrike1:
                    return Localizer.Instance.Localize("tools-MessagesUIManager_reinforcementWonMissileStrike", GetAttackerName(message), GetSectorPrefix(message), GetSectorOwnerName(message));

                default:
                    throw new InvalidOperationException("Unknown TroopsOrderId");
            }
        }

        /// <summary>
        /// Returns the plain Text when there is no custom type or AotAny reports no arguments, and
        /// null when there is no text either. Otherwise it fills a static template by pairwise
        /// placeholder replacement.
        /// </summary>
        private static string GetCustomMessage(Message message)
        {
            MessageBody body = message.Body;
            if (body.CustomMessageTypeId == null || body.CustomMessageArguments == null || !body.CustomMessageArguments.AotAny())
            {
                if (body.Text != null)
                {
                    // Reading a successful plain-text message sets CanNavigate on the message body
                    // itself, so this call changes the message it is given.
                    if (body.Successful != null && (bool)body.Successful)
                        body.CanNavigate = true;
                    return body.Text;
                }
                return null;
            }
            // Arguments come as placeholder/value pairs, so an odd count cannot be paired and
            // throws.
            if (body.CustomMessageArguments.Length % 2 > 0)
                throw new ArgumentOutOfRangeException("message.CustomMessageArguments", body.CustomMessageArguments.Length, "Length of arguments array must be a multiple of two");

            // CustomMessageTypeId is one-based against the zero-based table, so type 1 reads entry
            // 0.
            string messageText = StaticData.Current.CustomMessageLocalization[(int)body.CustomMessageTypeId - 1];
            // Even indexes hold the text to find and the next index its replacement. For example,
            // ["{a}","X","{b}","Y"] replaces {a} with X and then {b} with Y. Replacements run in
            // array order, so a later pair also acts on text inserted by an earlier one.
            for (int i = 0; i < body.CustomMessageArguments.Length; i = i + 2)
            {
                messageText = messageText.Replace(body.CustomMessageArguments[i],
                                                  body.CustomMessageArguments[i + 1]);
            }
            return messageText;
        }

        /// <summary>
        /// Value type stored in the cache, so each lookup returns a copy and changing the copy does
        /// not alter the cached entry.
        /// </summary>
        public struct MilitaryDetails
        {
            public MilitaryReportItemContext.States State;
            public string LeftValue;
            public string RightValue;
        }
    }
}
