/*
 * Places a troop trajectory between two bound map positions and passes it a bound shadow flag.
 * Bind needs all three properties and subscribes OnChange to them only when every one is found. On
 * each change, both positions are wrapped in ElementPosition using the map grid step. Each
 * endpoint gets a height: a location height where one exists, otherwise the sector height read
 * from that chunk's static tiles. The endpoints are then turned into local positions and handed to
 * Trajectory.Set.
 */
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Controls.MainScene.Map;
using Assets.Views.Base.Common.Binding.Core;

using UnityEngine;

using Assets.Model.Base.Gameplay.Static;
using Assets.Views.Base.GlobalMap;
using Assets.Views.Base.GlobalMap.Troops;

namespace Assets.Views.Base.Controls.Bindings
{
    public class GlobalMapTroopsTrajectoryBinding : NguiBaseBinding
    {
        public BindingPath From;

        public BindingPath To;

        public BindingPath IsShadow;

        public GlobalMapTroopsTrajectory Trajectory;

        public GlobalMapUnitElementView UnitsElement;

        protected Property<MapPosStruct> FromPosition;

        protected Property<MapPosStruct> ToPosition;

        protected Property<bool> IsShadowUnit;

        protected override void OnAwake()
        {
            if (Trajectory == null)
            {
                Trajectory = gameObject.GetComponent<GlobalMapTroopsTrajectory>();
            }

            if (UnitsElement == null)
            {
                UnitsElement = gameObject.GetComponent<GlobalMapUnitElementView>();
            }
        }

        protected override void RegisterPaths()
        {
            RegisterPath(ref From);
            RegisterPath(ref To);
            RegisterPath(ref IsShadow);
        }

        protected override void Bind()
        {
            FromPosition = FindProperty<MapPosStruct>(From);

            // Any missing property ends binding before any subscription is made, so the trajectory
            // is never updated for this element.
            if (FromPosition == null)
            {
                return;
            }

            ToPosition = FindProperty<MapPosStruct>(To);

            if (ToPosition == null)
            {
                return;
            }
            IsShadowUnit = FindProperty<bool>(IsShadow);

            if (IsShadowUnit == null)
            {
                return;
            }
            // Subscribing only after all three lookups succeed means OnChange, when raised by
            // these properties, can read all of them without null checks.
            FromPosition.OnChange += OnChange;
            ToPosition.OnChange += OnChange;
            IsShadowUnit.OnChange += OnChange;
        }
        protected override void Unbind()
        {
            this.Unsubscribe(ref FromPosition);
            this.Unsubscribe(ref ToPosition);
            this.Unsubscribe(ref IsShadowUnit);
        }

        protected override void OnChange()
        {
            if (Trajectory == null)
            {
                return;
            }

            var step = StaticData.Current.MapData.GridStep;
            var fromPosition = new ElementPosition(FromPosition, step);
            var toPosition = new ElementPosition(ToPosition, step);

            var fromOffset = fromPosition.Offset;
            var toOffset = toPosition.Offset;

            var fromTileChunkPosition = MapChunksController.GetChunkPos(fromPosition.GridPosition);

            int fromHeight;
            // When no location height is found, the height comes from the sector instead, and the
            // offset switches to SectorOffset to match that sector-based height.
            if (!ChunkControlView.TryGetLocationHeight(fromPosition, fromTileChunkPosition, out fromHeight))
            {
                // The chunk's grid position is turned into an index into the static MapData.Chunks
                // array, whose tiles supply the sector height.
                var chunkIndex = MapChunksController.CalculateChunkIndex(fromTileChunkPosition);
                var chunk = StaticData.Current.MapData.Chunks[chunkIndex];
                fromHeight = ChunkControlView.GetSectorHeight(fromPosition, fromTileChunkPosition, StaticData.Current.MapData.ChunkSize, chunk.Tiles);
                fromOffset = fromPosition.SectorOffset;
            }

            var toTileChunkPosition = MapChunksController.GetChunkPos(toPosition.GridPosition);

            int toHeight;
            // Same fallback as for the start point, applied to the destination independently, so
            // one end may use a location height and the other a sector height.
            if (!ChunkControlView.TryGetLocationHeight(toPosition, toTileChunkPosition, out toHeight))
            {
                var chunkIndex = MapChunksController.CalculateChunkIndex(toTileChunkPosition);
                var chunk = StaticData.Current.MapData.Chunks[chunkIndex];
                toHeight = ChunkControlView.GetSectorHeight(toPosition, toTileChunkPosition, StaticData.Current.MapData.ChunkSize, chunk.Tiles);
                toOffset = toPosition.SectorOffset;
            }
            var tileSize = StaticData.Current.MapData.TileSize;
            // Both endpoints use the same tile size, so they share one local coordinate space; the
            // shadow flag is passed through unchanged.
            Trajectory.Set(MapChunksController.GridPositionToLocalPosition(fromPosition, fromOffset, tileSize, fromHeight), 
                MapChunksController.GridPositionToLocalPosition(toPosition, toOffset, tileSize, toHeight), 
                IsShadowUnit.Value);
            base.OnChange();
        }
    }
}
