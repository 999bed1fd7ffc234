using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Model.Base.Common.Events;
using Assets.Model.Base.Gameplay.AutoRefresh;
using Assets.Model.Base.Gameplay.Map;
using Assets.Model.Base.Gameplay.Misc;

namespace Assets.Model.Base.Gameplay.Locations.Notes
{
    /// <summary>
    /// Cache of location notes (mines, towers, the wonder, monsters) and of the monsters the radar
    /// last found.
    /// </summary>
    public class LocationNoteManager : NoteManager<LocationNote>
    {
        public readonly EventNoExcept MonstersChanged = new EventNoExcept("LocationNotes.MonstersChanged");

        /// <summary>
        /// Monster levels the radar was last asked for; null until the radar is used.
        /// </summary>
        public int[] MonstersRadarSelectedLevels;

        /// <summary>
        /// Ids of the monsters the radar found; null until a result has arrived.
        /// </summary>
        public List<long> AccessibleMonsters { get; private set; }

        protected override void SendManagerAssociatedCmd(List<long> ids)
        {
            new GetLocationNotesCmd(ids).Execute();
        }

        /// <summary>
        /// A mine may be raided only by players whose level is within its attackers' bounds;
        /// a missing bound does not limit.
        /// </summary>
        public static bool AllowAttackRaidByLevel(UserReadContext user, LocationNote note)
        {
            if (note.MineInfo == null)
                return true;
            var level = user.Experience.Level;
            return (note.MineInfo.AttackersMinimalLevel == null || level >= note.MineInfo.AttackersMinimalLevel.Value)
                   && (note.MineInfo.AttackersMaximalLevel == null || level <= note.MineInfo.AttackersMaximalLevel.Value);
        }

        public LocationNote GetWonderNote()
        {
            lock (Notes)
            {
                return Notes.Values.FirstOrDefault(note => note.IsWonder);
            }
        }

        public LocationNote GetWonderById(long id)
        {
            var note = this[id];
            return note != null && note.IsWonder ? note : null;
        }

        public LocationNote GetMineById(long id)
        {
            var note = this[id];
            return note != null && note.IsMine ? note : null;
        }

        public List<LocationNote> GetTowerNotes()
        {
            lock (Notes)
            {
                return Notes.Values.Where(note => note.IsTower).ToList();
            }
        }

        /// <summary>
        /// Mines whose lifetime has not run out yet.
        /// </summary>
        public List<LocationNote> GetAvailableMines()
        {
            lock (Notes)
            {
                return Notes.Values.Where(MineIsActive).ToList();
            }
        }

        public bool MineIsActive(LocationNote note)
        {
            var left = GetLeftMineStopTime(note);
            return left != null && left.Value > TimeSpan.Zero;
        }

        /// <summary>
        /// Time until the mine runs out: found time plus its days to live, less now. Null for a
        /// note that is not a mine.
        /// </summary>
        public TimeSpan? GetLeftMineStopTime(LocationNote note)
        {
            if (note == null || note.MineInfo == null)
                return null;
            return note.MineInfo.TimeFound + TimeSpan.FromDays(note.MineInfo.TimeToLiveDays) - AppModel.ServerTime.UtcNow;
        }

        /// <summary>
        /// The known notes among the ids, in the order of the ids.
        /// </summary>
        public List<LocationNote> GetByIds(IEnumerable<long> ids)
        {
            var result = new List<LocationNote>();
            if (ids == null)
                return result;
            lock (Notes)
            {
                foreach (var id in ids)
                {
                    LocationNote note;
                    if (Notes.TryGetValue(id, out note) && note != null)
                        result.Add(note);
                }
            }
            return result;
        }

        /// <summary>
        /// Notes inside the rectangle, bounds included.
        /// </summary>
        public List<LocationNote> GetByMapRect(MapRect rect)
        {
            lock (Notes)
            {
                return Notes.Values.Where(note => IsInRect(note.MapPos, rect)).ToList();
            }
        }

        public List<LocationNote> GetTowersByMapRect(MapRect rect)
        {
            lock (Notes)
            {
                return Notes.Values.Where(note => note.IsTower && IsInRect(note.MapPos, rect)).ToList();
            }
        }

        static bool IsInRect(MapPos p, MapRect rect)
        {
            return p != null && rect.X1 <= p.X && p.X <= rect.X2 && rect.Y1 <= p.Y && p.Y <= rect.Y2;
        }

        /// <summary>
        /// Groups the ids by the segment their notes live on; ids without a known note go with
        /// the current user's segment.
        /// </summary>
        public Dictionary<int, List<long>> GetLocationIdsBySegment(IEnumerable<long> ids)
        {
            var own = AppModel.UserNotes[AppModel.UserId];
            var ownSegment = own != null ? own.SegmentId : 0;
            var result = new Dictionary<int, List<long>>();
            foreach (var id in ids)
            {
                var note = this[id];
                var segment = note != null ? note.SegmentId : ownSegment;
                List<long> list;
                if (!result.TryGetValue(segment, out list))
                    result.Add(segment, list = new List<long>());
                list.Add(id);
            }
            return result;
        }

        /// <summary>
        /// Refreshes the note of a loaded location, or adds one made from it.
        /// </summary>
        public void Update(Location location)
        {
            if (Contains(location.Id))
                Update(location.Id, note => note.Update(location));
            else
                Update(LocationNote.FromLocation(location));
        }

        public void UpdateAllianceOwner(IEnumerable<long> locationIds, long allianceId)
        {
            if (locationIds == null)
                return;
            foreach (var id in locationIds)
                Update(id, note => note.OccupantAllianceId = allianceId);
        }

        /// <summary>
        /// Stores monster notes. A radar answer (selectedLevels set) replaces the found monsters;
        /// an autorefresh update (selectedLevels null) refreshes them and drops the dead ones.
        /// </summary>
        public void UpdateRadarMonsters(List<LocationNote> notes, int[] selectedLevels)
        {
            if (notes == null)
                return;
            Update(notes);
            lock (Notes)
            {
                if (selectedLevels != null)
                {
                    MonstersRadarSelectedLevels = selectedLevels;
                    AccessibleMonsters = notes.Where(note => note.IsMonster).Select(note => note.Id).ToList();
                }
                else if (AccessibleMonsters != null)
                {
                    foreach (var note in notes.Where(note => note.IsMonster))
                    {
                        if (note.MonsterInfo.IsDead)
                            AccessibleMonsters.Remove(note.Id);
                        else if (!AccessibleMonsters.Contains(note.Id))
                            AccessibleMonsters.Add(note.Id);
                    }
                }
            }
            MonstersChanged.Enqueue();
        }

        public void ResetKnownMonsters()
        {
            MonstersRadarSelectedLevels = null;
            AccessibleMonsters = null;
            MonstersChanged.Enqueue();
        }

        /// <summary>
        /// Tells the server which monsters the radar holds, so that the autorefresh answer brings
        /// the changed ones.
        /// </summary>
        public void OnAutorefreshStarting(AutoRefreshRequestDto requestDto)
        {
            if (MonstersRadarSelectedLevels == null || AccessibleMonsters == null)
                return;
            var revisions = new Dictionary<long, long>();
            foreach (var note in GetByIds(AccessibleMonsters))
                revisions[note.Id] = note.Revision;
            requestDto.KnownMonstersData = new MonsterAutoRefreshData
            {
                KnownMonsterRevisionById = revisions,
                MonstersRadarSelectedLevels = MonstersRadarSelectedLevels
            };
        }
    }
}
