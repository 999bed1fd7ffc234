/*
 * Keeps the signed-in user's alliance state in step with the game server and lets commands change
 * it. RefreshAlliance compares the user's stored alliance id with the loaded Alliance. It then
 * loads a new alliance (InitAlliance), drops the current one, or asks the server to refresh it
 * (UpdateAlliance). Only one such command runs at a time: it is held in _cmd until its finish
 * callback clears it. Both requests are also skipped for 30 seconds after a refresh starts. After
 * a load, the wrapper is re-initialised with the new data, and notes for any users, alliances and
 * towers it references are fetched.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using Assets.Model.Base.Common.Analytics;
using Assets.Model.Base.Common.Errors;
using Assets.Model.Base.Common.Events;
using Assets.Model.Base.Gameplay.Alliances.Commands;
using Assets.Model.Base.Gameplay.Alliances.Data;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Users;
using Assets.Model.Base.Network.GameServer;
using Assets.Model.Base.Network.GameServer.Dto;
using UnityEngine;

namespace Assets.Model.Base.Gameplay.Alliances
{
    /// <summary>
    /// Adds setters and mutating methods on top of the read-only base. State is read through the
    /// base members Alliance (may be null) and UserAllianceData.
    /// </summary>
    public class AllianceWrapper : AllianceWrapperReadOnly
    {
        /// <summary>
        /// 30 * 1000 = 30,000 ms, the window CheckTimeout uses to suppress repeat requests after a
        /// refresh starts.
        /// </summary>
        public const int AllianceRefreshTimeOut = 30 * 1000;

        // maximum alliance name chars count
        public const int NewAllianceNameMaxLength = 14;
        
        /// <summary>
        /// Tick count taken when the last Alliance.Refresh started; only UpdateAlliance writes it.
        /// With the starting value int.MaxValue, CheckTimeout's tickCount &gt;= stamp test passes
        /// only if TickCount is exactly int.MaxValue, so the first request is normally not
        /// throttled.
        /// </summary>
        private volatile int _allianceRefreshTimeMs = int.MaxValue;

        /// <summary>
        /// The in-flight refresh or load command. While it is non-null, RefreshAlliance returns at
        /// once; the IfFinished callbacks reset it to null.
        /// </summary>
        private volatile IGameCmd _cmd;

        public AllianceWrapper(User user) : base(user)
        {
        }

        /// <summary>
        /// Merges server game data into the loaded alliance, if one is loaded. It then refreshes
        /// this alliance's note and enqueues OnChanged; the last two steps run even when Alliance
        /// is null.
        /// </summary>
        public void Update(UserEditContext user, AllianceGameData gameData)
        {
            if (Alliance != null)
            {
                Alliance.GameData.Update(user, gameData);
            }

            UpdateOwnAllianceNote();

            OnChanged.Enqueue();
        }

        public void UpdateOwnAllianceNote()
        {
            AppModel.AllianceNotes.Update(Alliance);
        }

        /// <summary>
        /// Requires a loaded Alliance; bumps its revision by one, e.g. 41 becomes 42.
        /// </summary>
        public void ChangeRevision()
        {
            Alliance.GameData.Revision++;
        }

        /// <summary>
        /// The casts assume the base holds the writable wrapper types; any other runtime type makes
        /// the getter throw InvalidCastException.
        /// </summary>
        public new MembershipWrapper Membership
        {
            get { return (MembershipWrapper) base.Membership; }
        }
        public new KnownAllianceWrapper KnownAlliances
        {
            get { return (KnownAllianceWrapper) base.KnownAlliances; }
        }
        public new AlliancePermissionWrapper Permissions
        {
            get { return (AlliancePermissionWrapper)base.Permissions; }
        }
        public new AllianceTowerWrapper Towers
        {
            get { return (AllianceTowerWrapper) base.Towers; }
        }
        public new AllianceWallWrapper Wall
        {
            get { return (AllianceWallWrapper)base.Wall; }
        }

        /// <summary>
        /// The UserAllianceData-backed properties work without a loaded alliance. Name, Revision,
        /// DeletionInProgress, DeletionTime and Message dereference Alliance and throw when it is
        /// null.
        /// </summary>
        public long? UserAllianceId
        {
            get { return UserAllianceData.AllianceId; }
            set { UserAllianceData.AllianceId = value; }
        }

        public AllianceMemberRankId? UserRankId
        {
            get { return UserAllianceData.RankId; }
            set { UserAllianceData.RankId = value; }
        }

        public int TowerUpdatesToday
        {
            get { return UserAllianceData.TowerUpdatesToday; }
            set { UserAllianceData.TowerUpdatesToday = value; }
        }

        public string Name
        {
            get { return Alliance.Name; }
            set { Alliance.Name = value; }
        }

        public long Revision
        {
            get { return Alliance.GameData.Revision; }
            set { Alliance.GameData.Revision = value; }
        }

        public int UserMobilizersCount
        {
            get { return UserAllianceData.MobilizersCount; }
            set { UserAllianceData.MobilizersCount = value; }
        }

        public bool DeletionInProgress
        {
            get { return Alliance.GameData.DeletionInProgress; }
            set { Alliance.GameData.DeletionInProgress = value; }
        }

        public DateTime? DeletionTime
        {
            get { return Alliance.GameData.DeletionTime; }
            set { Alliance.GameData.DeletionTime = value; }
        }

        public DateTime? UserJoinDate
        {
            get { return UserAllianceData.JoinDate; }
            set
            {
                UserAllianceData.JoinDate = value;
            }
        }

        /// <summary>
        /// Appends without checking for an existing invitation from the same alliance.
        /// </summary>
        public void AddUserInvitation(UserAllianceInvitation invitation)
        {
            UserAllianceData.Invitations.Add(invitation);
            OnInvitationsChanged.Enqueue();
        }

        /// <summary>
        /// Removes every invitation with this alliance id, so duplicates go too.
        /// OnInvitationsChanged is enqueued even when nothing matched.
        /// </summary>
        public void RemoveUserInvitation(long allianceId)
        {
            UserAllianceData.Invitations.RemoveAll(i => i.AllianceId == allianceId);
            OnInvitationsChanged.Enqueue();
        }

        public void AddUserRequest(UserAllianceRequest request)
        {
            UserAllianceData.Requests.Add(request);
            OnRequestsChanged.Enqueue();
        }

        /// <summary>
        /// As with invitations, removes all matching requests and always enqueues
        /// OnRequestsChanged.
        /// </summary>
        public void RemoveUserRequest(long allianceId)
        {
            UserAllianceData.Requests.RemoveAll(r => r.AllianceId == allianceId);
            OnRequestsChanged.Enqueue();
        }

        public void SetKnownAllianceData(KnownAllianceData data)
        {
            Alliance.GameData.KnownAllianceData = data;
        }

        public void SetAcademyData(AllianceAcademyData data)
        {
            Alliance.GameData.AcademyData = data;
        }
        
        public AllianceMessageData Message
        {
            get { return Alliance.GameData.MessageData; }
            set { Alliance.GameData.MessageData = value; }
        }

        /// <summary>
        /// True only once an alliance and its game data are both present; InitAlliance can create
        /// an Alliance whose GameData is null.
        /// </summary>
        public bool Initialized
        {
            get { return Alliance != null && Alliance.GameData != null; }
        }

        /// <summary>
        /// Setting true always takes effect. Clearing happens only while a request is in progress
        /// and the user already has an alliance; otherwise the flag is left for
        /// CancelAcademyJoiningRequestProgress to clear.
        /// </summary>
        public void SetAcademyJoiningRequestProgress(bool status)
        {
            if (status == true)
            {
                AcademyJoiningRequestProgressStatus = true;
            }
            // progress maybe already cancelled by error and switching to not in alliance from academy state
            else if (IsAcademyJoiningRequestInProgress && HasAlliance)
            {
                AcademyJoiningRequestProgressStatus = false;
            }
        }

        public void CancelAcademyJoiningRequestProgress()
        {
            AcademyJoiningRequestProgressStatus = false;
        }

        /// <summary>
        /// Four outcomes, depending on the stored id and the loaded alliance. No alliance loaded
        /// but an id stored: load it. Alliance loaded but the id is cleared: drop it. Ids differ:
        /// drop and load the new one. Ids match: refresh. Nothing happens while a command is
        /// pending.
        /// </summary>
        public void RefreshAlliance()
        {
            if (_cmd != null)
            {
                return;
            }

            if (Alliance == null)
            {
                if (UserAllianceData.AllianceId != null)
                {
                    InitAlliance();
                    StaticEvent.DispatchEnqueue(new AllianceChanged(AllianceChangingKind.EnterAlliance));
                }
            }
            else
            {
                if (UserAllianceData.AllianceId == null)
                {
                    // Alliance is cleared before the LeaveAlliance event is queued, so handlers
                    // see no alliance.
                    Alliance = null;
                    OnChanged.Enqueue();
                    StaticEvent.DispatchEnqueue(new AllianceChanged(AllianceChangingKind.LeaveAlliance));
                }
                else if (Alliance.Id != UserAllianceData.AllianceId)
                {
                    // Clearing first means that, until the new load finishes, readers see no
                    // alliance rather than the old one.
                    Alliance = null;
                    InitAlliance();
                    StaticEvent.DispatchEnqueue(new AllianceChanged(AllianceChangingKind.EnterToAnotherAlliance));
                }
                else
                {
                    UpdateAlliance();
                }
            }
        }

        /// <summary>
        /// Returns true while still inside the 30 s window after the last refresh. Example: stamp
        /// 100,000 and now 115,000 gives 15,000 &lt; 30,000, so true; at 131,000 the gap is 31,000,
        /// so false.
        /// </summary>
        private bool CheckTimeout()
        {
            int allianceRefreshTimeMs = _allianceRefreshTimeMs;
            if (allianceRefreshTimeMs != int.MinValue)
            {
                int tickCount = Environment.TickCount;
                // If TickCount has wrapped below the stamp, the first test fails and the request
                // is allowed rather than blocked.
                if (tickCount >= allianceRefreshTimeMs && tickCount - allianceRefreshTimeMs < AllianceRefreshTimeOut)
                {
                    return true;
                }
            }

            return false;
        }

        private void UpdateAlliance()
        {
            if (CheckTimeout())
            {
                return;
            }

            // The finish callback frees _cmd so later RefreshAlliance calls can start a new
            // command.
            var cmd = new AllianceRefreshCmd()
                .IfFinished(cmd2 => _cmd = null);
            _cmd = cmd;

            // The timestamp is taken before Execute, so the 30 s window counts from when the
            // request is sent.
            _allianceRefreshTimeMs = Environment.TickCount;
            cmd.Execute();
        }

        /// <summary>
        /// Loads the alliance named by UserAllianceData. It is throttled only by a recent
        /// UpdateAlliance, because it does not stamp _allianceRefreshTimeMs itself.
        /// </summary>
        private void InitAlliance()
        {
            if (CheckTimeout())
            {
                return;
            }

            // Both callers reach here only when AllianceId is non-null, so .Value does not throw.
            var allianceId = UserAllianceData.AllianceId.Value;
            // Without the alliance's note there is no SegmentId for the new Alliance, so no
            // command is sent. Alliance stays null and a later RefreshAlliance retries.
            if (!AppModel.AllianceNotes.Contains(allianceId))
            {
                return;
            }

            var cmd = new GetAllianceCmd(allianceId)
                .IfOk(cmd2 =>
                {
                    var output = ((GetAllianceCmd) cmd2).Response.Dto;
                    if (output == null)
                    {
                        Log.Error("GetAllianceCmd: output is null");
                        return;
                    }

                    // Store alliance
                    var note = AppModel.AllianceNotes[output.AllianceId];
                    if (note == null)
                    {
                        Log.ErrorFormat("GetAllianceCmd: Can't find alliance note [Notes count: {0}]", AppModel.AllianceNotes.Count);
                        return;
                    }
                    
                    var newAlliance = new Alliance
                    {
                        Id = output.AllianceId, 
                        Name = output.Name, 
                        RatingValue = output.RatingValue,
                        RatingLevelPos = output.RatingLevelPos,
                        SegmentId = note.SegmentId,
                        GameData = output.AllianceData
                    };

                    // Extra data the response carries beside AllianceData is copied into it, but
                    // only when AllianceData itself is present.
                    if (newAlliance.GameData != null)
                    {
                        if (output.KnownAllianceData != null)
                        {
                            newAlliance.GameData.KnownAllianceData = output.KnownAllianceData;
                        }
                        if (newAlliance.GameData.TowerData != null)
                        {
                            newAlliance.GameData.TowerData.TowerUserTroopsStats = output.TowerUnitsStats;
                        }
                        // Troop stats arrive as dictionaries keyed by user id. A member with id 7
                        // gets entry 7 from each dictionary if present; members missing from a
                        // dictionary keep their current value.
                        if (output.UserTroopsStats != null && 
                            newAlliance.GameData.MembershipData != null &&
                            newAlliance.GameData.MembershipData.Members != null)
                        {
                            foreach (var member in newAlliance.GameData.MembershipData.Members)
                            {
                                if (member == null)
                                {
                                    continue;
                                }
                                AllianceUserTroopsStats stats;
                                if (output.UserTroopsStats.TryGetValue(member.UserId, out stats))
                                {
                                    member.UserTroopsStats = stats;
                                }
                                if (output.UserTroopsStatsLastWeek != null && 
                                    output.UserTroopsStatsLastWeek.TryGetValue(member.UserId, out stats))
                                {
                                    member.UserTroopsStatsLastWeek = stats;
                                }
                            }
                        }
                    }

                    // All steps run inside one edit context. InitImpl gets the new alliance before
                    // LoadNotes, which reads known ids and Towers.OccupiedTowerIds through the
                    // wrapper.
                    using (var user = AppModel.EditUser())
                    {
                        UpdatableUtils.Update(user, ref Alliance, newAlliance);
                        ((IAllianceWrapper) this).InitImpl(UserAllianceData, newAlliance);
                        // Store notes
                        LoadNotes();

                        AppModel.Chat.OnRoomsCountChanged.Enqueue();
                    }
                })
                .IfFinished(cmd2 =>
                {
                    _cmd = null;
                    SetAcademyJoiningRequestProgress(false);
                });
            _cmd = cmd;
            cmd.Execute();
        }

        /// <summary>
        /// Collects ids that have no cached note in the user, alliance and location caches. It
        /// sends a single GetNotesCmd only when at least one is missing. Example: 5 known users
        /// with 4 cached, and no missing alliances or towers, sends one request carrying 1 user id.
        /// </summary>
        public void LoadNotes()
        {
            var notLoadedUsers = GetKnownUserIds().Where(userId => !AppModel.UserNotes.Contains(userId)).ToList();
            var notLoadedAlliances = GetKnownAllianceIds().Where(allianceId => !AppModel.AllianceNotes.Contains(allianceId)).ToList();
            var notLoadedTowers = Towers.OccupiedTowerIds.Where(towerId => !AppModel.LocationNotes.Contains(towerId)).ToList();
            if (notLoadedUsers.Count > 0 || notLoadedAlliances.Count > 0 || notLoadedTowers.Count > 0)
            {
                new GetNotesCmd(notLoadedUsers, notLoadedAlliances, notLoadedTowers, true, true, true).Execute();
            }
        }
    }
}
