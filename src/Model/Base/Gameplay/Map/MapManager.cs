/*
 * Keeps client-side caches of map blocks for two map layers (a regular map cut into 20-unit blocks
 * and a tower map cut into 2000-unit blocks) and builds the block lists sent to the server for map
 * and auto-refresh requests. Server replies flow back through the ProcessMapUpdate overloads,
 * which replace whole blocks, raise per-block note revisions and merge moving units. When the
 * refreshable-units feature is on, each Map request also records the blocks that units' paths
 * cross in _requestedBlocks, and the next unit response is read against that list. Most shared
 * state is read and written under _cacheLock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Assets.Model.Base.Common.Events;
using Assets.Model.Base.Common.Logging;
using Assets.Model.Base.Gameplay.Alliances.Notes;
using Assets.Model.Base.Gameplay.AutoRefresh;
using Assets.Model.Base.Gameplay.Locations;
using Assets.Model.Base.Gameplay.Locations.Notes;
using Assets.Model.Base.Gameplay.Misc;
using Assets.Model.Base.Gameplay.Units;
using Assets.Model.Base.Gameplay.Users.Notes;
using Base.Common.Numerics;
using System.Threading;

namespace Assets.Model.Base.Gameplay.Map
{
    /// <summary>
    /// Not static, so each instance has its own caches, though several members read global state
    /// through AppModel.
    /// </summary>
    public class MapManager
    {
        public MapManager() {}

        #region Public fields and properties

        /// <summary>
        /// Side of a regular Map block in map coordinates; partial note updates also use it to find
        /// a note's block.
        /// </summary>
        public const int BlockSize = 20;
        /// <summary>
        /// Side of a TowersMap block, so a tower block covers 100 by 100 regular blocks.
        /// </summary>
        private const int TowerBlockSize = 2000;
        /// <summary>
        /// Raised with the cached unit whenever an update from the server changes a unit that
        /// belongs to another user.
        /// </summary>
        public UserEvent<Unit> ExtUnitChanged = new UserEvent<Unit>("ExtUnits.ExtUnitChanged");
        /// <summary>
        /// Swapped as a whole list in ProcessUnitResponse, so a reader holding the old reference
        /// keeps a consistent list.
        /// </summary>
        public List<Unit> VisibleUnits;
        public UserEvent VisibleUnitsChanged = new UserEvent("ExtUnits.VisibleUnitsChanged");

        #endregion

        #region Private fields

        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Guards both block caches, _unitById, the watched rect and type, and _requestedBlocks.
        /// </summary>
        private readonly object _cacheLock = new object();
        /// <summary>
        /// Regular map blocks, keyed by grid id; filled by server block data and by AddKnownBlocks,
        /// and aged out by RemoveExpiredKnownBlocks.
        /// </summary>
        private readonly Dictionary<long, MapBlock> _knownBlocksWithTime = new Dictionary<long, MapBlock>();
        private readonly Dictionary<long, MapBlock> _knownTowersBlocksWithTime = new Dictionary<long, MapBlock>();
        /// <summary>
        /// Units of other users seen on the map, keyed by EntityId; filled from unit responses and
        /// pruned when units arrive or their blocks change.
        /// </summary>
        private readonly Dictionary<long, Unit> _unitById = new Dictionary<long, Unit>();

        // watched map blocks 
        private MapTypeId? _watchedMapType;
        /// <summary>
        /// Together with _watchedMapType, this is the area that auto-refresh requests ask the
        /// server to keep current; both null means nothing is watched.
        /// </summary>
        private MapRect _watchedRect;

        /// <summary>
        /// Blocks built by the last unit request, holding their unit lists and hashes;
        /// ProcessUnitResponse uses them to tell which units the server left out.
        /// </summary>
        private List<MapBlock> _requestedBlocks;

        #endregion

        #region Public members

        /// <summary>
        /// Builds one request entry for each block covering rect, copying any cached revisions so
        /// the server can send only what changed. Throws ArgumentException for a map type other
        /// than Map or TowersMap.
        /// </summary>
        public List<MapBlock> GetMapRequestData(MapTypeId typeId, MapRect rect) {
            var items = GetCacheById(typeId);
            var blockSize = GetBlockSize(typeId);
            var result = new List<MapBlock>();

            // Filled outside the lock below, because UnitRequestBlocks takes _cacheLock itself.
            Dictionary<int, MapBlock> unitsById = null;
            if (typeId == MapTypeId.Map && AppModel.Settings.Features.UseRefreshableUnitsMap) {
                unitsById = UnitRequestBlocks(rect, blockSize);
            }

            lock(_cacheLock) {
                // Blocks come in x-major order, so result has the same order for the same rect.
                foreach (var block in GetBlocks(rect, blockSize)) {
                    int id = block.GetGridId(1);

                    MapBlock data;
                    // A cached block is cloned, so the unit overlay below and the serializing
                    // thread never touch the cached instance; an uncached block goes out as a bare
                    // MapBlock with only its id.
                    if (items.TryGetValue(id, out data))
                        result.Add(data = data.CloneSerializable());// req can be serialized by another thread
                    else
                        result.Add(data = new MapBlock(id));

                    MapBlock freshUnits;
                    // Only blocks crossed by a unit path get a units list and hash; the other
                    // blocks keep whatever units the cache holds.
                    if (unitsById != null && unitsById.TryGetValue(id, out freshUnits)) {
                        data.Units = freshUnits.Units;
                        data.UnitsHashCode = freshUnits.UnitsHashCode;
                    }
                }
            }

            // Each request also becomes the auto-refresh watch area, so switching map type updates
            // the watch without a separate call.
            StartWatchedBlockIds(typeId, rect); // перешли в другой тип карты не посылая запроса

            return result;
        }

        /// <summary>
        /// Blocks and notes are applied only when the reply carries blocks; the unit step runs even
        /// for a null reply.
        /// </summary>
        public void ProcessMapUpdate(MapOutput mapData, List<MapBlock> requestedBlocks) {
            if (mapData != null && mapData.Blocks != null) {
                ProcessFullMapUpdate(mapData);
            }
            // A null unit map still goes through ProcessUnitResponse, which then rebuilds
            // VisibleUnits from the cached blocks of the last request.
            ProcessUnitResponse(mapData != null ? mapData.UnitMap : null);
        }

        /// <summary>
        /// Blocks are stored before notes, so each block's revision is in the cache when the note
        /// stores update.
        /// </summary>
        void ProcessFullMapUpdate(MapOutput mapData) {
            SetBlocksData(mapData.MapType, mapData.Blocks);
            AppModel.UserNotes.Update(mapData.UserNotes);
            AppModel.LocationNotes.Update(mapData.LocationNotes);
            AppModel.AllianceNotes.Update(mapData.AllianceNotes);
        }

        /// <summary>
        /// Marks the given block positions as known now, overwriting any earlier entry for the same
        /// grid id.
        /// </summary>
        public void AddKnownBlocks(IEnumerable<MapPos> blocks, MapTypeId typeId) {
            var items = GetCacheById(typeId);
            var blockSize = GetBlockSize(typeId);
            AddKnownBlocks(items, blockSize, blocks);
        }

        /// <summary>
        /// Returns the positions in rect that have no unexpired known entry in the chosen map
        /// type's cache.
        /// </summary>
        public List<MapPos> GetUnknownBlocks(MapRect rect, MapTypeId typeId) {
            var items = GetCacheById(typeId);
            var blockSize = GetBlockSize(typeId);
            return GetUnknownBlocks(rect, items, blockSize);
        }

        /// <summary>
        /// Each dictionary is locked on its own object here, not on _cacheLock.
        /// </summary>
        public void Clear() {
            lock(_knownBlocksWithTime) {
                _knownBlocksWithTime.Clear();
            }
            lock(_knownTowersBlocksWithTime) {
                _knownTowersBlocksWithTime.Clear();
            }
        }

        #endregion

        #region Private implementation

        /// <summary>
        /// A null list does nothing; otherwise each incoming block replaces any cached block with
        /// the same Id, and blocks not in the list stay as they were.
        /// </summary>
        private void SetBlocksData(MapTypeId typeId, IEnumerable<MapBlock> blocks) {
            if (blocks == null) return;

            var cache = GetCacheById(typeId);
            lock (_cacheLock) {
                foreach (var block in blocks) {
                    cache[block.Id] = block;
                }
            }
        }

        #endregion

        #region Autorefresh support

        /// <summary>
        /// Passing null for both, as StopWatchUserBlocks does, stops OnAutorefreshStarting from
        /// adding map data.
        /// </summary>
        public void StartWatchedBlockIds(MapTypeId? typeId, MapRect watchedRect) {
            lock (_cacheLock) {
                _watchedMapType = typeId;
                _watchedRect = watchedRect;
            }
        }
        public void StopWatchUserBlocks() {
            StartWatchedBlockIds(null, null); // clear blocks
        }
        /// <summary>
        /// Adds the watched blocks to the auto-refresh request only when both a map type and a rect
        /// are set; this goes through GetMapRequestData, so it can also record a new unit request.
        /// </summary>
        public void OnAutorefreshStarting(AutoRefreshRequestDto requestDto) {
            if (_watchedMapType != null && _watchedRect != null) {
                requestDto.WatchedMapType = _watchedMapType.Value;
                requestDto.WatchedMapBlocks = GetMapRequestData(_watchedMapType.Value, _watchedRect);
                requestDto.SupportUnitRefres = AppModel.Settings.Features.UseRefreshableUnitsMap;
            }
        }

        /// <summary>
        /// Note revisions are applied before any full map data, so blocks received in the same
        /// reply replace the patched cached blocks. Units are processed only when MapData is
        /// present.
        /// </summary>
        public void ProcessMapUpdate(AutoRefreshResponseDto result, List<MapBlock> requestedBlocks) {
            if (result.UdpatedNotes != null) {
                ProcessPartialMapUpdate(result);
            }
            if (result.MapData != null) {
                ProcessFullMapUpdate(result.MapData);
                ProcessUnitResponse(result.MapData.UnitMap);
            }
        }

        /// <summary>
        /// Collects, for each block, the highest revision seen among the updated notes, then writes
        /// those revisions into the cached blocks in one pass per kind.
        /// </summary>
        private void ProcessPartialMapUpdate(AutoRefreshResponseDto result) {
            Dictionary<long, long> userRevByBlock = null;
            Dictionary<long, long> locationRevByBlock = null;
            Dictionary<long, long> towerRevByBlock = null;
            foreach (var updatedNote in result.UdpatedNotes) {
                // A note that carries both a user note and a location note is handled only as a
                // user note.
                if (updatedNote.UserNote != null && updatedNote.UserBlockRev != null) {
                    var blockId = updatedNote.UserNote.MapPos.GetGridId(MapManager.BlockSize);
                    DictionarySetMax(ref userRevByBlock, blockId, updatedNote.UserBlockRev.Value);
                    AppModel.UserNotes.Update(updatedNote.UserNote);
                }
                else if (updatedNote.LocationNote != null && updatedNote.LocationBlockRev != null) {
                    var blockId = updatedNote.LocationNote.MapPos.GetGridId(MapManager.BlockSize);
                    DictionarySetMax(ref locationRevByBlock, blockId, updatedNote.LocationBlockRev.Value);
                    AppModel.LocationNotes.Update(updatedNote.LocationNote);

                    // A tower also moves the revision of its tower-map block, provided the server
                    // sent a tower revision.
                    if (updatedNote.LocationNote.IsTower && updatedNote.TowerBlockRev.HasValue) {
                        // The server's TowerBlockId wins; otherwise the id comes from the note's
                        // position at the tower block size.
                        var towerBlockId = updatedNote.TowerBlockId == null
                            ? updatedNote.LocationNote.MapPos.GetGridId(MapManager.TowerBlockSize)
                            : updatedNote.TowerBlockId.Value;
                        DictionarySetMax(ref towerRevByBlock, towerBlockId, updatedNote.TowerBlockRev.Value);
                    }
                }
            }

            // Each dictionary stays null when no note of that kind came in, so those caches are
            // not touched.
            if (userRevByBlock != null) {
                UpdateUserRevBlocks(MapTypeId.Map, userRevByBlock);
            }
            if (locationRevByBlock != null) {
                UpdateLocationRevBlocks(MapTypeId.Map, locationRevByBlock);
            }
            if (towerRevByBlock != null) {
                UpdateLocationRevBlocks(MapTypeId.TowersMap, towerRevByBlock);
            }
        }

        /// <summary>
        /// Only blocks already in the cache get the new revision; ids with no cached block are
        /// skipped, not created.
        /// </summary>
        private void UpdateUserRevBlocks(MapTypeId typeId, Dictionary<long, long> usersRevByBlock) {
            var items = GetCacheById(typeId);
            lock (_cacheLock) {
                foreach (var pair in usersRevByBlock) {
                    MapBlock block;
                    if (items.TryGetValue(pair.Key, out block)) {
                        block.UserNotesRev = pair.Value;
                    }
                }
            }
        }

        /// <summary>
        /// Same rule as UpdateUserRevBlocks, but it sets LocationNotesRev and locks the cache
        /// dictionary itself.
        /// </summary>
        private void UpdateLocationRevBlocks(MapTypeId typeId, Dictionary<long, long> usersRevByBlock) {
            var items = GetCacheById(typeId);
            lock (items) {
                foreach (var pair in usersRevByBlock) {
                    MapBlock block;
                    if (items.TryGetValue(pair.Key, out block)) {
                        block.LocationNotesRev = pair.Value;
                    }
                }
            }
        }

        #endregion

        #region Map known blocks

        /// <summary>
        /// Each entry keeps only the position and the server time it was added, which
        /// RemoveExpiredKnownBlocks later compares against the timeout.
        /// </summary>
        private void AddKnownBlocks(
            Dictionary<long, MapBlock> items,
            int blockSize,
            IEnumerable<MapPos> blocks) {
            // Server time, so the entries age on the same clock that RemoveExpiredKnownBlocks
            // reads.
            var now = AppModel.ServerTime.UtcNow;
            lock (items) lock (_cacheLock) {
                foreach (var block in blocks) {
                    items[block.GetGridId(1)] = new MapBlock {
                        Position = block,
                        AddedTime = now
                    };
                }
            }
        }

        /// <summary>
        /// Drops entries whose age exceeds KnownUserNotesRefreshTimeoutMs; with a 60000 ms timeout,
        /// an entry added 61 s ago goes, one added 59 s ago stays.
        /// </summary>
        private void RemoveExpiredKnownBlocks(Dictionary<long, MapBlock> items) {
            var now = AppModel.ServerTime.UtcNow;
            lock (items) {
                // Keys are gathered first because removing from a Dictionary while enumerating it
                // throws InvalidOperationException.
                var expired = new List<long>();
                foreach (var item in items) {
                    if (now - item.Value.AddedTime > TimeSpan.FromMilliseconds((int) AppModel.ServerRequestResponse.KnownUserNotesRefreshTimeoutMs))
                        expired.Add(item.Key);
                }
                foreach (var item in expired)
                    items.Remove(item);
            }
        }

        /// <summary>
        /// Expired entries are removed first, so a block known too long ago is reported as unknown
        /// again.
        /// </summary>
        private List<MapPos> GetUnknownBlocks(MapRect rect, Dictionary<long, MapBlock> items, int blockSize) {
            RemoveExpiredKnownBlocks(items);

            var unknown = new List<MapPos>();
            lock (items) {
                foreach (var block in GetBlocks(rect, blockSize)) {
                    // Matches on stored Position, not on the dictionary key, by scanning every
                    // cached entry for each block in rect.
                    var isKnown = items.Select(item => item.Value.Position).Any(knownBlock => knownBlock.Equals(block));
                    if (!isKnown)
                        unknown.Add(block);
                }
            }
            return unknown;
        }

        #endregion
        
        /// <summary>
        /// Keeps the larger value per key and creates the dictionary on first use; values 5, 3,
        /// then 7 for one key leave 7.
        /// </summary>
        void DictionarySetMax<TKey, TValue>(ref Dictionary<TKey, TValue> dict, TKey key, TValue value)
            where TValue : IComparable<TValue> {
            if (dict == null)
                dict = new Dictionary<TKey, TValue>();
            TValue was;
            // Also written when the key is new; a lower or equal value leaves the stored one in
            // place.
            if (!dict.TryGetValue(key, out was) || was.CompareTo(value) < 0) {
                dict[key] = value;
            }
        }

        #region Map extents

        /// <summary>
        /// Block coordinates of every block that overlaps rect, with x in the outer loop; rect
        /// corners count as inside.
        /// </summary>
        public static List<MapPos> GetBlocks(MapRect rect, int blockSize) {
            var result = new List<MapPos>();
            // The block rect has exclusive upper bounds: with blockSize 20, X1 = 0 and X2 = 45
            // give block columns 0, 1 and 2.
            rect = ConvertRectToBlockRect(rect, blockSize);
            for (int xPos = rect.X1; xPos < rect.X2; xPos++) {
                for (int yPos = rect.Y1; yPos < rect.Y2; yPos++) {
                    result.Add(new MapPos(xPos, yPos));
                }
            }
            return result;
        }

        /// <summary>
        /// Upper bounds get one added so that loops using &lt; include the block holding the rect's
        /// far edge.
        /// </summary>
        public static MapRect ConvertRectToBlockRect(MapRect rect, int blockSize) {
            return new MapRect {
                X1 = ConvertPosToBlockPos(rect.X1, blockSize),
                X2 = ConvertPosToBlockPos(rect.X2, blockSize) + 1,
                Y1 = ConvertPosToBlockPos(rect.Y1, blockSize),
                Y2 = ConvertPosToBlockPos(rect.Y2, blockSize) + 1
            };
        }

        /// <summary>
        /// Expands rect outward to whole blocks with inclusive bounds: X1 = 25 and X2 = 45 at size
        /// 20 become X1 = 20 and X2 = 59.
        /// </summary>
        public static MapRect RoundByBlock(MapRect rect, int blockSize) {
            return new MapRect {
                X1 = ConvertPosToBlockPos(rect.X1, blockSize) * blockSize,
                X2 = (ConvertPosToBlockPos(rect.X2, blockSize) + 1) * blockSize - 1,
                Y1 = ConvertPosToBlockPos(rect.Y1, blockSize) * blockSize,
                Y2 = (ConvertPosToBlockPos(rect.Y2, blockSize) + 1) * blockSize - 1
            };
        }

        /// <summary>
        /// Floor division, so negative positions fall in the block to their left rather than in
        /// block 0.
        /// </summary>
        public static int ConvertPosToBlockPos(int i, int blockSize) {
            // With blockSize 20: -1 gives -20 / 20 = -1, -20 gives -39 / 20 = -1 after truncation,
            // and -21 gives -40 / 20 = -2.
            return i >= 0 ? i / blockSize : (i - blockSize + 1) / blockSize;
        }

        #endregion

        /// <summary>
        /// Only Map and TowersMap have caches; any other type throws ArgumentException.
        /// </summary>
        private Dictionary<long, MapBlock> GetCacheById(MapTypeId typeId) {
            switch (typeId) {
                case MapTypeId.Map:
                    return _knownBlocksWithTime;
                case MapTypeId.TowersMap:
                    return _knownTowersBlocksWithTime;
                default:
                    throw new ArgumentException("typeId");
            }
        }

        private int GetBlockSize(MapTypeId typeId) {
            switch (typeId) {
                case MapTypeId.Map:
                    return BlockSize;
                case MapTypeId.TowersMap:
                    return TowerBlockSize;
                default:
                    throw new ArgumentException("typeId");
            }
        }

        /// <summary>
        /// Follows the line between the two points and lists the grid id of each block it passes,
        /// dropping consecutive repeats. Because Bresenham may walk from to back toward from, the
        /// ids can come out in reverse travel order.
        /// </summary>
        public static IEnumerable<int> GetPathBlockIds(MapPos from, MapPos to, int blockSize) {
            int? lastId = null;
            var res = new List<int>();
            BresenhamLineAlgorithm(from, to, (x, y) => {
                int gridId = MapPos.GetGridId(x, y, blockSize);
                // A change from the previous id starts a new entry; points staying in the same
                // block add nothing.
                if (lastId == null || lastId != gridId || lastId == null) {
                    lastId = gridId;
                    res.Add(gridId);
                }
                return true;
            });
            return res;
        }

        static void Swap<T>(ref T lhs, ref T rhs) {
            T temp = lhs;
            lhs = rhs;
            rhs = temp;
        }

        /// <summary>
        ///   Uses Bresenham's line algorithm to plot points.
        /// </summary>
        public static void BresenhamLineAlgorithm(MapPos from, MapPos to, Func<int, int, bool> plot) {
            // Plots every integer point of the line, including both ends, unless plot returns
            // false, which stops the walk at once.
            int x0 = from.X;
            int y0 = from.Y;
            int x1 = to.X;
            int y1 = to.Y;

            // A steep line is walked along y instead of x so that each step moves one unit along
            // the longer axis; plot swaps the coordinates back.
            bool steep = Math.Abs(y1 - y0) > Math.Abs(x1 - x0);
            if (steep) {
                Swap(ref x0, ref y0);
                Swap(ref x1, ref y1);
            }

            // Endpoints are swapped so x always rises, so the points come out starting from the
            // lower end.
            if (x0 > x1) {
                Swap(ref x0, ref x1);
                Swap(ref y0, ref y1);
            }


            var dx = x1 - x0;
            var dy = Math.Abs(y1 - y0);
            // Error starts at half of dx, worked out with Fixed arithmetic. For (0,0) to (4,2), dx
            // = 4, dy = 2, error = 2, and the plotted points are (0,0), (1,0), (2,1), (3,1),
            // (4,2).
            int error = (int)(new Fixed(dx) / new Fixed(2));
            int ystep = (y0 < y1) ? 1 : -1;
            var y = y0;

            for (int x = x0; x <= x1; x++) {
                var shouldContinue = steep ? plot(y, x) : plot(x, y);
                if (!shouldContinue) {
                    return;
                }
                // When the error drops below zero, the line has drifted half a cell, so y takes
                // one step and the error is topped up by dx.
                error = error - dy;
                if (error < 0) {
                    y += ystep;
                    error += dx;
                }
            }
        }

        /// <summary>
        /// Looks up a cached unit of another user; gives the default value when the id is not
        /// cached.
        /// </summary>
        public Unit GetExtUnit(long entityId) {
            lock (_cacheLock) {
                Unit unit;
                _unitById.TryGetValue(entityId, out unit);
                return unit;
            }
        }

        /// <summary> This method fills 'units' column in map blocks and acquires _cacheLock.</summary>
        private Dictionary<int, MapBlock> UnitRequestBlocks(MapRect rect, int blockSize) {
            // The user's own visible units are read outside _cacheLock, and the read context is
            // closed before the lock is taken.
            List<Unit> ownUnits;
            using (var user = AppModel.ReadUser())
                ownUnits = user.Units.FindVisibleUnits();

            // The new blocks replace _requestedBlocks under the same lock that ProcessUnitResponse
            // uses, so a response is always read against one whole set of blocks.
            lock (_cacheLock) {
                var res = UnitRequestBlocksInner(rect, blockSize, ownUnits);
                _requestedBlocks = res.Values.ToList();
                return res;
            }
        }

        /// <summary>
        /// Own units are placed first and cached external units after them; only external units
        /// that have arrived are removed from _unitById.
        /// </summary>
        private Dictionary<int, MapBlock> UnitRequestBlocksInner(MapRect rect, int blockSize, List<Unit> ownUnits) {
            rect = RoundByBlock(rect, blockSize);

            var blocks = new Dictionary<int, MapBlock>();

            // Units in the finished list returned for own units are not removed from anything.
            if (ownUnits != null)
                FindVisibleUnits(blocks, ownUnits, rect, blockSize);
            var remove = FindVisibleUnits(blocks, _unitById.Values, rect, blockSize);
            if (remove != null) {
                foreach (var id in remove)
                    _unitById.Remove(id);
            }

            // The hash lets the server see whether a block's unit set differs from its own.
            foreach (var block in blocks.Values) {
                if (block.Units != null) {
                    // Sorting by RecordId makes the hash independent of the order in which units
                    // were added to the block.
                    foreach (var unitId in block.Units.OrderBy(u => u.RecordId)) {
                        // roundtrip order doesn't matters
                        block.UnitsHashCode = block.UnitsHashCode * 397 ^ unitId.GetHashCode();
                    }
                }
            }

            return blocks;
        }

        /// <summary>
        /// Adds each unit still travelling to every block its clipped path crosses, creating blocks
        /// on first use. Returns the EntityIds of units that have arrived, or null when none have.
        /// </summary>
        private static List<long> FindVisibleUnits(Dictionary<int, MapBlock> blocks, IEnumerable<Unit> units, MapRect rect, int blockSize) {
            var now = AppModel.ServerTime.UtcNow;
            List<long> finished = null;
            foreach (var unit in units) {
                if (unit.RecordId == null) //unsaved or applying
                    continue;
                // A unit whose arrival time has passed is reported as finished and placed in no
                // block; a missing EntityId is reported as 0.
                if (unit.ArrivalTime != null && unit.ArrivalTime.Value <= now) {
                    (finished ?? (finished = new List<long>())).Add(unit.EntityId.GetValueOrDefault());
                    continue;
                }
                // in block selection
                var p0 = unit.OwnerMapPos;
                var p1 = unit.TargetMapPos;
                // Clips the path to rect; a path that misses rect adds the unit to no block.
                if (!CohenSutherlandClipping.Clip(rect, ref p0, ref p1))
                    continue;
                // A unit may land in several blocks when its path crosses more than one.
                foreach (var blockId in GetPathBlockIds(p0, p1, blockSize)) {
                    MapBlock block;
                    if (!blocks.TryGetValue(blockId, out block)) {
                        block = new MapBlock {Id = blockId, Units = new List<Unit>()};
                        blocks.Add(blockId, block);
                    }
                    block.Units.Add(unit);
                }
            }
            return finished;
        }

        /// <summary>
        /// Does nothing while the feature is off, or before any unit request has set
        /// _requestedBlocks.
        /// </summary>
        private void ProcessUnitResponse(UnitMapResponseDto resp) {
            if (!AppModel.Settings.Features.UseRefreshableUnitsMap) return;

            lock (_cacheLock) {
                // The whole merge runs under _cacheLock and inside the user edit context, so the
                // cache and the user's own units change together.
                if (_requestedBlocks == null) return;
                List<Unit> units;
                using (var user = AppModel.EditUserOrUseCurrent()) {
                    units = ProcessUnitResponseInner(user, resp, _requestedBlocks);
                    units = FilterVisibleUnits(user, units);
                }
                // Published before the event is queued, so any handler sees the new list.
                Interlocked.Exchange(ref VisibleUnits, units);
                VisibleUnitsChanged.Enqueue();
            }
        }

        /// <summary>
        /// Builds the set of EntityIds to show, changes _unitById on the way, and returns the
        /// cached units for those ids.
        /// </summary>
        private List<Unit> ProcessUnitResponseInner(UserEditContext user, UnitMapResponseDto resp, List<MapBlock> requestedBlocks) {
            // now we need to update units ...
            var result = new HashSet<long>(); // re-create global list
            int respLen = 0;
            // Units without EntityId or RecordId are ignored.
            if (resp != null && resp.Units != null) {
                respLen = resp.Units.Count;
                foreach (var unit in resp.Units) {
                    if (unit.EntityId == null || unit.RecordId == null)
                        continue;

                    // A unit aimed at this user that has a forward-moving state is merged into the
                    // user's own units and is neither cached here nor added to result.
                    if (unit.TargetUserId == user.Id && unit.StateMovingForward != null) {
                        var prev = user.Units.GetUnit(unit);
                        if (prev != null)
                            prev.UpdateExternal(unit);
                        else
                            user.Units.Add(unit);
                    }
                    else {
                        // A new unit is stored as received; a known one is updated in place, and
                        // the event fires only when UpdateExternal reports a change.
                        Unit prev;
                        if (!_unitById.TryGetValue(unit.EntityId.Value, out prev)) {
                            _unitById.Add(unit.EntityId.Value, unit);
                        }
                        else {
                            var updated = prev.UpdateExternal(unit);
                            if (updated) {
                                ExtUnitChanged.Enqueue(prev);
                            }
                        }
                        result.Add(unit.EntityId.Value);
                    }
                }
            }
            // With a list of changed blocks, units from requested blocks that did not change are
            // kept, while units from changed blocks are kept only if the server sent them again.
            if (resp != null && resp.ChangedBlocks != null) {
                var invalidated = new HashSet<long>();
                foreach (var block in requestedBlocks) {
                    if (block.Units == null)
                        continue;
                    // Each unit goes to invalidated or to result depending on whether its block is
                    // in the changed list.
                    var to = resp.ChangedBlocks.Contains(block.Id) ? invalidated : result;
                    foreach (var unit in block.Units) {
                        if (unit.EntityId != null)
                            to.Add(unit.EntityId.Value);
                    }
                }
                // A unit seen in both a changed and an unchanged block, or sent again by the
                // server, stays cached.
                invalidated.ExceptWith(result);
                foreach (var item in invalidated) {
                    _unitById.Remove(item);
                }
            }
            else {
                // Without a changed list, every unit in the requested blocks stays visible.
                foreach (var block in requestedBlocks) {
                    if (block.Units == null)
                        continue;
                    foreach (var unit in block.Units) {
                        if (unit.EntityId != null)
                            result.Add(unit.EntityId.Value);
                    }
                }
            }

            // Ids with no entry in _unitById are dropped, so units that exist only in the user's
            // own list do not appear here.
            var res = new List<Unit>();
            foreach (long id in result) {
                Unit unit;
                if (_unitById.TryGetValue(id, out unit))
                    res.Add(unit);
            }

            return res;
        }

        /// <summary>
        /// Returns the list as is when it fits within MapUnitsLimit; otherwise keeps the top
        /// maxCount units.
        /// </summary>
        private List<Unit> FilterVisibleUnits(UserReadContext user, List<Unit> units) {
            var maxCount = AppModel.Settings.Features.MapUnitsLimit;
            // A limit of 0 keeps no units whenever the list is not empty.
            if (units.Count <= maxCount) return units;

            var old = VisibleUnits ?? new List<Unit>();
            // Ordering by a bool with a descending sort puts true first, and ties keep their input
            // order because OrderBy is stable.
            var res = units
                .OrderByDescending(u => old.Any(ou => ou.EntityId == u.EntityId)) // old units in green has maximum priority
                .ThenByDescending(u => GetUnitPriority(user, u))
                .Take(maxCount);
            return res.ToList();
        }

        /// <summary>
        /// A unit ranks by the more important of its owner and its target; one owned by an ally and
        /// aimed at this user gets 10.
        /// </summary>
        private int GetUnitPriority(UserReadContext user, Unit unit) {
            return Math.Max(
                GetUserPriority(user, unit.OwnerUserId),
                GetUserPriority(user, unit.TargetUserId));
        }

        /// <summary>
        /// Ranks 10 for this or the demo user, 8 for enemies and foes, 5 for allies, helpers and
        /// friends, and 0 for anyone else or a user without a note.
        /// </summary>
        private int GetUserPriority(UserReadContext user, long uid) {
            var note = AppModel.UserNotes[uid];
            if (note == null) return 0;
            var status = AppModel.UserNotes.GetUserNoteStatus(note, user);
            switch (status) {
                case Users.Notes.UserNote.UserNoteStatus.ThisUser:
                case Users.Notes.UserNote.UserNoteStatus.DemoUser:
                    return 10;
                case Users.Notes.UserNote.UserNoteStatus.Enemy:
                case Users.Notes.UserNote.UserNoteStatus.Foe:
                    return 8;
                case Users.Notes.UserNote.UserNoteStatus.Ally:
                case Users.Notes.UserNote.UserNoteStatus.Helper:
                case Users.Notes.UserNote.UserNoteStatus.Friend:
                case Users.Notes.UserNote.UserNoteStatus.EmbassyFriend:
                    return 5;
                case Users.Notes.UserNote.UserNoteStatus.NewUser:
                case Users.Notes.UserNote.UserNoteStatus.UnknownUser:
                    return 0;
                default:
                    return 0;
            }
        }
    }
}
