/*
 * Shows the terrain chunks that cover the current grid rectangle and places map elements on them
 * using each chunk's height. UpdateTiles first preloads two views per chunk data entry into
 * per-index stacks. It then returns chunks that left the rectangle to those stacks, and takes or
 * loads a view for each distinct chunk under the rectangle's corners. Elements whose chunk is not
 * shown are parked far along z and remembered by world position, then positioned again after every
 * chunk update. Memory warnings and Clear destroy the pooled views, and the static chunk size is
 * read from map data once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Model.Base;
using Assets.Model.Base.Common.Events;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Static.Data;
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Controls.MainScene.Map;
using Assets.Views.Common.Utils;
using UnityEngine;
using AppView = Assets.Views.Base.AppView;

namespace Assets.Views.Base.GlobalMap
{
    public class MapChunksController : MapBaseController
    {
        public GameObject ChunkTemplate;
        private const int FilledSize = 12; // 10x10 + 2 - offset
        private const int UpdateSize = 4; // min distance for updating
        /// <summary>
        /// Chunks currently shown; each has a distinct grid position, because AddChunk skips
        /// positions that are already present.
        /// </summary>
        private readonly List<ChunkControlView> _chunks = new List<ChunkControlView>();
        /// <summary>
        /// Idle chunk views keyed by chunk data index, so a view is only reused for a position that
        /// hashes to the same data. The keys stay after ClearChunksCache empties the stacks, which
        /// keeps the lookup in AddChunk from throwing.
        /// </summary>
        private readonly Dictionary<int, Stack<ChunkControlView>> _chunksCache = new Dictionary<int, Stack<ChunkControlView>>();
        /// <summary>
        /// Passed to every chunk's LoadChunk, so all chunks built here share one dictionary.
        /// </summary>
        private readonly Dictionary<string, GameObject> _resourcesCache = new Dictionary<string, GameObject>();
        /// <summary>
        /// Elements that had no chunk under them when positioned, keyed by object and holding the
        /// world position to retry with; sectors and wonders share this one.
        /// </summary>
        private readonly Dictionary<GameObject, MapPosStruct> _sectorsForReposition = new Dictionary<GameObject, MapPosStruct>();
        private readonly Dictionary<GameObject, MapPosStruct> _raidsForReposition = new Dictionary<GameObject, MapPosStruct>();
        private readonly Dictionary<GameObject, MapPosStruct> _minesForReposition = new Dictionary<GameObject, MapPosStruct>();
        private readonly Dictionary<GameObject, MapPosStruct> _emittersForReposition = new Dictionary<GameObject, MapPosStruct>();
        private readonly Dictionary<GameObject, MapPosStruct> _monstersForReposition = new Dictionary<GameObject, MapPosStruct>();
        private StaticMapData _mapChunks;
        /// <summary>
        /// Zero means not yet read; because the field is static, the first value read is kept for
        /// all instances.
        /// </summary>
        private static int _chunkSize;

        public static int ChunkSize
        {
            get
            {
                if (_chunkSize == 0)
                {
                    var mapChunks = GetStaticDataMapChunks();
                    _chunkSize = mapChunks.ChunkSize;
                }

                return _chunkSize;
            }
        }

        public override int CellSizeValue { get { return StaticData.Current.MapData.TileSize; } }
        public override int GridStepValue { get { return StaticData.Current.MapData.GridStep; } }

        /// <summary>
        /// Grid origin of the chunk that contains pos, using the map data's chunk size directly
        /// instead of the cached ChunkSize.
        /// </summary>
        public static ElementPosition GetChunkPos(MapPosStruct pos)
        {
            return GetRectPosition(pos, StaticData.Current.MapData.ChunkSize);
        }

        /// <summary>
        /// Converts a grid position plus a fractional offset to local units; for example grid
        /// (3,2), offset (0.5,0.5) and cell size 100 give (350, 250, sectorHeight).
        /// </summary>
        public static Vector3 GridPositionToLocalPosition(ElementPosition pos, Vector2 offset, float cellSize, float sectorHeight)
        {
            Vector3 localPosition = new Vector3((pos.GridPosition.X + offset.x) * cellSize, (pos.GridPosition.Y + offset.y) * cellSize, sectorHeight);
            return localPosition;
        }

        /// <summary>
        /// Throws instead of returning null, so callers never receive missing map data.
        /// </summary>
        private static StaticMapData GetStaticDataMapChunks()
        {
            var mapChunks = StaticData.Current.MapData;
            if (mapChunks == null)
                throw new NullReferenceException("StaticMapData: Json data is invalid!");

            return mapChunks;
        }

        private void TryPreloadChunks()
        {
            // Runs only while nothing is pooled or shown. After ClearChunksCache the keys remain,
            // so later calls do nothing and AddChunk loads views on demand instead.
            if (_chunksCache.Count != 0 || _chunks.Count != 0)
                return;

            // Two views per data entry, named by index and copy, parked at z 1000 until AddChunk
            // moves them to a grid position.
            for (var i = 0; i < _mapChunks.Chunks.Count; i++)
            {
                _chunksCache.Add(i, new Stack<ChunkControlView>());

                var chunk = LoadChunk(i);
                chunk.name += "id_" + i + "_#0";
                chunk.gameObject.transform.localPosition = new Vector3(0, 0, 1000f);
                _chunksCache[i].Push(chunk);

                chunk = LoadChunk(i);
                chunk.name += "id_" + i + "_#1";
                chunk.gameObject.transform.localPosition = new Vector3(0, 0, 1000f);
                _chunksCache[i].Push(chunk);
            }
        }

        public override void UpdateTiles()
        {
            // Preloading must come first: AddChunk indexes _chunksCache by data index and needs
            // the keys created here.
            TryPreloadChunks();

            UpdateChunks();
        }

        public override void Clear()
        {
            // Dropping the pending lists means elements parked so far are not retried after the
            // next chunk update.
            _sectorsForReposition.Clear();
            _minesForReposition.Clear();
            _emittersForReposition.Clear();
            _raidsForReposition.Clear();
            _monstersForReposition.Clear();

            ClearChunksCache();
        }

        /// <summary>
        /// Snaps pos down to a multiple of UpdateSize and shifts it by 2, so every position in the
        /// same 4x4 block yields the same rectangle; for example (5,9) snaps to (4,8) and gives
        /// (6,10) with size 10.
        /// </summary>
        public override MapRectStruct GetSurroundingGridRect(MapPosStruct pos)
        {
            var chunkPos = GetRectPosition(pos, UpdateSize);
            var endPos = new MapPosStruct(chunkPos.GridPosition.X + 2, chunkPos.GridPosition.Y + 2);
            return new MapRectStruct(endPos, FilledSize - 2);
        }

        /// <summary>
        /// Placement is chosen by the first matching view component. Sectors and wonders use sector
        /// height and offset; raids, mines, emitters and monsters use location height and offset;
        /// any other object is left unmoved.
        /// </summary>
        public override void PositionElement(GameObject obj, MapPosStruct pos)
        {
            var elemPos = new ElementPosition(pos, GridStepValue);

            if (obj.GetComponent<GlobalMapSectorElementView>() != null)
            {
                PositionSector(obj, elemPos);
            }
            else if (obj.GetComponent<GlobalMapRaidElementView>() != null)
            {
                PositionLocation(obj, elemPos, _raidsForReposition);
            }
            else if (obj.GetComponent<GlobalMapMineElementView>() != null)
            {
                PositionLocation(obj, elemPos, _minesForReposition);
            }
            else if (obj.GetComponent<GlobalMapEmitterElementView>() != null)
            {
                PositionLocation(obj, elemPos, _emittersForReposition);
            }
            else if (obj.GetComponent<GlobalMapWonderElementView>() != null)
            {
                PositionSector(obj, elemPos);
            }
            else if (obj.GetComponent<GlobalMapMonsterElementView>() != null)
            {
                PositionLocation(obj, elemPos, _monstersForReposition);
            }
        }

        /// <summary>
        /// Linear search over the shown chunks for the one whose origin equals the chunk-aligned
        /// position; returns null when that chunk is not shown.
        /// </summary>
        private ChunkControlView GetChunk(ElementPosition pos)
        {
            var chunkPos = GetRectPosition(pos.GridPosition, ChunkSize);

            for (int i = 0; i < _chunks.Count; i++)
            {
                if (_chunks[i].CurrentPosition.GridPosition.Equals(chunkPos.GridPosition))
                    return _chunks[i];
            }

            return null;
        }

        private void PositionSector(GameObject obj, ElementPosition pos)
        {
            var chunk = GetChunk(pos);
            if (chunk == null)
            {
                // Store the world position so OnChunksUpdated can retry, and move the object out
                // of view in the meantime.
                _sectorsForReposition[obj] = pos.WorldPosition;
                obj.transform.localPosition = new Vector3(0, 0, 1000f);
                return;
            }
            // Once placed, the object no longer needs a retry.
            if (_sectorsForReposition.Count > 0)
                _sectorsForReposition.Remove(obj);

            var cellSize = StaticData.Current.MapData.TileSize;
            var sectorHeight = chunk.GetSectorHeight(pos);
            var localPos = GridPositionToLocalPosition(pos, pos.SectorOffset, cellSize, sectorHeight);
            obj.transform.localPosition = localPos;
        }

        private void PositionLocation(GameObject obj, ElementPosition pos, Dictionary<GameObject, MapPosStruct> mapForReposition)
        {
            var chunk = GetChunk(pos);
            if (chunk == null)
            {
                mapForReposition[obj] = pos.WorldPosition;
                obj.transform.localPosition = new Vector3(0, 0, 1000f);
                return;
            }

            if (mapForReposition.Count > 0)
                mapForReposition.Remove(obj);

            var cellSize = StaticData.Current.MapData.TileSize;
            var sectorHeight = chunk.GetLocationHeight(pos);
            obj.transform.localPosition = GridPositionToLocalPosition(pos, pos.Offset, cellSize, sectorHeight);
        }

        protected override void OnAwaken()
        {
            // Both subscriptions are undone in OnDestroyed. Map data is read here, so preloading
            // and LoadChunk rely on OnAwaken having run.
            StaticEvent.SubscribeAsyncOnMainThread<AppView.MemoryWarningData>("MemoryWarningData", OnMemoryWarningReceived);
            AppViewModel.SceneManager.UiSceneContext.IsAnimationEnabled.OnChange += UpdateAnimationState;

            _mapChunks = GetStaticDataMapChunks();
        }

        protected override void OnDestroyed()
        {
            StaticEvent.Unsubscribe<AppView.MemoryWarningData>(OnMemoryWarningReceived);
            AppViewModel.SceneManager.UiSceneContext.IsAnimationEnabled.OnChange -= UpdateAnimationState;
        }

        protected override void OnDisabled()
        {
            StopCoroutine("PositionSectorCoroutine");

            base.OnDisabled();
        }

        private void OnMemoryWarningReceived(AppView.MemoryWarningData data)
        {
            ClearChunksCache();
        }

        /// <summary>
        /// Pooled views are always destroyed, but shown chunks only when SectorActive reads true.
        /// LoadChunk rebuilds destroyed views the next time AddChunk finds an empty stack.
        /// </summary>
        private void ClearChunksCache()
        {
            foreach (KeyValuePair<int, Stack<ChunkControlView>> chunkCache in _chunksCache)
            {
                foreach (var chunk in chunkCache.Value)
                    Destroy(chunk.gameObject);
                chunkCache.Value.Clear();
            }

            if (AppViewModel.SceneManager.UiSceneContext.SectorActive.Read())
            {
                foreach (var chunk in _chunks)
                    Destroy(chunk.gameObject);

                _chunks.Clear();
            }
        }

        /// <summary>
        /// Retries every parked element now that the shown chunks have changed; elements still
        /// without a chunk are parked again.
        /// </summary>
        private void OnChunksUpdated()
        {
            RepositionElements(_sectorsForReposition);
            RepositionElements(_raidsForReposition);
            RepositionElements(_minesForReposition);
            RepositionElements(_emittersForReposition);
            RepositionElements(_monstersForReposition);
        }

        private void RepositionElements(Dictionary<GameObject, MapPosStruct> elements)
        {
            // Works on a copy and clears the original first, because PositionElement may add the
            // same object back to this dictionary while it is being read.
            var copy = new Dictionary<GameObject, MapPosStruct>(elements);

            elements.Clear();
            foreach (var entry in copy)
            {
                PositionElement(entry.Key, entry.Value);
            }
        }

        /// <summary>
        /// Returns chunks outside the view first, then adds the chunk under each corner of
        /// CurrentGridRect, skipping a corner whose chunk equals an earlier one. Only these, at
        /// most four, chunks are added.
        /// </summary>
        private void UpdateChunks()
        {
            CleanUpChunks();

            var start = new MapPosStruct(CurrentGridRect.X1, CurrentGridRect.Y1);
            var firstPos = GetRectPosition(start, ChunkSize);
            AddChunk(firstPos);

            var pos = new MapPosStruct(CurrentGridRect.X1, CurrentGridRect.Y2);
            var secondPos = GetRectPosition(pos, ChunkSize);
            if (!secondPos.Equals(firstPos))
                AddChunk(secondPos);

            pos = new MapPosStruct(CurrentGridRect.X2, CurrentGridRect.Y2);
            var thirdPos = GetRectPosition(pos, ChunkSize);
            if (!thirdPos.Equals(secondPos) && !thirdPos.Equals(firstPos))
                AddChunk(thirdPos);

            pos = new MapPosStruct(CurrentGridRect.X2, CurrentGridRect.Y1);
            var fourthPos = GetRectPosition(pos, ChunkSize);
            if (!fourthPos.Equals(thirdPos) && !fourthPos.Equals(secondPos) && !fourthPos.Equals(firstPos))
                AddChunk(fourthPos);

            OnChunksUpdated();
        }

        /// <summary>
        /// Maps a grid position to a chunk data entry by hash, so a given position always shows the
        /// same data. Abs keeps a negative remainder in range; for example -7 % 5 = -2 gives 2. An
        /// empty chunk list makes the modulo throw.
        /// </summary>
        public static int CalculateChunkIndex(ElementPosition pos)
        {
            return (int) Math.Abs(pos.GetHash() % StaticData.Current.MapData.Chunks.Count);
        }

        private void AddChunk(ElementPosition pos)
        {
            // A chunk is already shown at this position, which also covers corners that map to the
            // same chunk.
            var target = _chunks.Find(ch => ch.CurrentPosition.GridPosition.Equals(pos.GridPosition));
            if (target != null)
                return;

            ChunkControlView view;
            var index = CalculateChunkIndex(pos);
            var stack = _chunksCache[index];
            // Reuse an idle view for this data index, or build a new one when the stack is empty.
            if (stack.AotAny())
                view = stack.Pop();
            else
                view = LoadChunk(index);

            var cellSize = StaticData.Current.MapData.TileSize;
            // A z of 0 brings the view back from the parked z of 1000 used during preloading.
            view.gameObject.transform.localPosition = new Vector3(pos.GridPosition.X * cellSize, pos.GridPosition.Y * cellSize, 0);
            view.CurrentPosition = pos;
            _chunks.Add(view);
        }

        private ChunkControlView LoadChunk(int index)
        {
            // In development mode the chunk is built from a file by id; otherwise the entry at
            // index is loaded with the map's tile, step and chunk sizes.
            var chunkObj = gameObject.AddChildWithInit(ChunkTemplate, null);
            var chunk = chunkObj.GetComponent<ChunkControlView>();
            if (chunk.DevelopmentMode.Enabled && chunk.DevelopmentMode.LoadFromFile)
            {
                chunk.ChunkId = index;
                chunk.LoadChunkFromFile();
            }
            else
            {
                var chunkData = _mapChunks.Chunks[index];

                chunk.TileSize = _mapChunks.TileSize;
                chunk.GridStep = _mapChunks.GridStep;
                chunk.ChunkSize = _mapChunks.ChunkSize;

                chunk.ChunkId = index;

                chunk.LoadChunk(chunkData, _resourcesCache);
            }

            return chunk;
        }

        private void CleanUpChunks()
        {
            // Walks backward so RemoveAt does not skip the next chunk.
            for (int i = _chunks.Count - 1; i >= 0; i--)
            {
                var chunk = _chunks[i];
                var pos = chunk.CurrentPosition.GridPosition;
                // The chunk spans ChunkSize cells from its origin; a chunk that does not intersect
                // the view goes back to the stack for its data index.
                var chunkRect = new MapRectStruct {X1 = pos.X, Y1 = pos.Y, X2 = pos.X + ChunkSize, Y2 = pos.Y + ChunkSize};
                var index = CalculateChunkIndex(chunk.CurrentPosition);
                var currentRect = CurrentGridRect;
                if (!currentRect.Intersects(chunkRect))
                {
                    _chunks.RemoveAt(i);
                    _chunksCache[index].Push(chunk);
                }
            }
        }

        private void UpdateAnimationState()
        {
            // Pooled views are updated too, so a reused chunk already matches the current
            // animation setting.
            foreach (var chunk in _chunks.Union(_chunksCache.Values.SelectMany(stack => stack)))
                chunk.UpdateAnimationState();
        }

        /// <summary>
        /// Floors each coordinate to a multiple of size, including negatives. With size 10, X 13
        /// gives 10; X -3 gives -10, because the remainder 3 becomes 10-3=7; and X -10 stays -10.
        /// </summary>
        private static ElementPosition GetRectPosition(MapPosStruct pos, int size)
        {
            int xMod = Math.Abs(pos.X) % size;

            if (pos.X < 0 && xMod != 0)
                xMod = size - xMod;

            int yMod = Math.Abs(pos.Y) % size;

            if (pos.Y < 0 && yMod != 0)
                yMod = size - yMod;

            var elemPos = new ElementPosition(StaticData.Current.MapData.GridStep);
            var modPos = new MapPosStruct(pos.X - xMod, pos.Y - yMod);
            elemPos.SetGridPosition(modPos);

            return elemPos;
        }
    }
}
