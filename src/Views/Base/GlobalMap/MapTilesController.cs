/*
 * Covers the current grid rectangle with sprite tiles of TileSize cells each, alternating between
 * two sprite indices in a checkerboard. UpdateTiles first deactivates tiles that left the
 * rectangle and moves them to a cache. It then fills each missing tile position from a cached tile
 * with the same sprite index, or from a new instance. Elements are placed flat at z 0 from their
 * grid position and offset, and Clear destroys both shown and cached tiles.
 */
using System;
using System.Collections.Generic;
using Assets.Model.Base;
using Assets.ViewModel.Base;
using Assets.Views.Base.Controls.MainScene.Map.Controls;
using Assets.ViewModel.Base.Controls.MainScene.Map;
using UnityEngine;

namespace Assets.Views.Base.GlobalMap
{
    public class MapTilesController : MapBaseController
    {
        private const int RealTileSize = 512;
        private const int TileSize = 4;
        public const int CellSize = 128;
        private const int TilesCount = 7;
        private const int GridStep = 100;

        public GameObject TileTemplate;
        public List<Sprite> TileSprites;
        public List<Sprite> DecorSprites;
        
        private readonly List<GlobalMapTileView> _tiles = new List<GlobalMapTileView>();
        private readonly List<GlobalMapTileView> _tilesCache = new List<GlobalMapTileView>();

        public override int CellSizeValue { get { return CellSize; } }
        public override int GridStepValue { get { return GridStep; } }
        
        public override void UpdateTiles()
        {
            CleanUpTiles();

            // Steps through the rectangle in TileSize increments; x runs over Y and y over X, and
            // pos is built to match.
            for (int x = CurrentGridRect.Y1; x < CurrentGridRect.Y2; x += TileSize)
            {
                for (int y = CurrentGridRect.X1; y < CurrentGridRect.X2; y += TileSize)
                {
                    var pos = new MapPosStruct(y, x);
                    // A position already shown is skipped, so repeated calls only add newly
                    // uncovered tiles.
                    var currTile = _tiles.Find(ch => ch.CurrentMapPos.Equals(pos));

                    if (currTile != null)
                        continue;

                    var index = GetTileIndex(pos);

                    var cachedTile = GetCachedTile(index);

                    if (cachedTile == null)
                    {
                        // Init parents the new tile and gives it the sprite for its index at
                        // CellSize square.
                        var prefab = Instantiate(TileTemplate);
                        if(prefab != null)
                        {
                            cachedTile = prefab.GetComponent<GlobalMapTileView>();
                            if (cachedTile != null)
                                cachedTile.Init(gameObject.transform, TileSprites[index], index, new Vector2(CellSize, CellSize));
                        }
                    }

                    if (cachedTile != null)
                    {
                        cachedTile.gameObject.SetActive(true);
                        cachedTile.Set(pos);
                        _tiles.Add(cachedTile);
                    }
                }
            }
        }

        /// <summary>
        /// Moves the object far along z instead of destroying it.
        /// </summary>
        public override void OnElementViewRemoved(GameObject obj)
        {
            obj.transform.position = new Vector3(0, 0, -10000f);
        }

        public override void Clear()
        {
            for (var i = 0; i < _tiles.Count; i++)
            {
                Destroy(_tiles[i].gameObject);
            }
            
            for (var i = 0; i < _tilesCache.Count; i++)
            {
                Destroy(_tilesCache[i].gameObject);
            }
            
            _tiles.Clear();
            _tilesCache.Clear();
        }

        /// <summary>
        /// Snaps pos to its tile, moves it to the tile's middle and spans TilesCount tiles; for
        /// example (5,-1) snaps to (4,-4), becomes (6,-2), and gets size 28.
        /// </summary>
        public override MapRectStruct GetSurroundingGridRect(MapPosStruct pos)
        {
            var tilePos = GetTilePosition(pos);
            tilePos.X = tilePos.X + TileSize / 2;
            tilePos.Y = tilePos.Y + TileSize / 2;
            return new MapRectStruct(tilePos, TilesCount * TileSize);
        }

        public override void PositionElement(GameObject obj, MapPosStruct pos)
        {
            // Computes (grid + offset) * CellSize at z 0; no height is applied here, unlike in the
            // chunk controller.
            var elemPos = new ElementPosition(pos, GridStep);
            obj.transform.localPosition = new Vector3((elemPos.GridPosition.X + elemPos.Offset.x) * CellSize, 
                (elemPos.GridPosition.Y + elemPos.Offset.y) * CellSize, 0f);
        }

        /// <summary>
        /// Floors to a multiple of TileSize, including negatives: -1 gives -4, -4 stays -4, and 5
        /// gives 4.
        /// </summary>
        private MapPosStruct GetTilePosition(MapPosStruct pos)
        {
            int xMod = Math.Abs(pos.X) % TileSize;
            if (pos.X < 0 && xMod != 0)
                xMod = TileSize - xMod;

            int yMod = Math.Abs(pos.Y) % TileSize;
            if (pos.Y < 0 && yMod != 0)
                yMod = TileSize - yMod;

            return new MapPosStruct(pos.X - xMod, pos.Y - yMod);
        }

        private void CleanUpTiles()
        {
            // The backward loop keeps RemoveAt from skipping tiles. The far edges are reduced by
            // one, in line with UpdateTiles, whose loops stop before X2 and Y2. Tiles outside are
            // hidden and cached, not destroyed.
            for (int i = _tiles.Count - 1; i >= 0; i--)
            {
                var tile = _tiles[i];
                var currentRect = new MapRectStruct();

                currentRect.X1 = CurrentGridRect.X1;
                currentRect.X2 = CurrentGridRect.X2 - 1;
                currentRect.Y1 = CurrentGridRect.Y1;
                currentRect.Y2 = CurrentGridRect.Y2 - 1;
                if (!currentRect.Contains(tile.CurrentMapPos))
                {
                    _tiles.RemoveAt(i);
                    tile.gameObject.SetActive(false);
                    _tilesCache.Add(tile);
                }
            }
        }

        /// <summary>
        /// Returns null when no cached tile has this sprite index, which makes UpdateTiles create
        /// one.
        /// </summary>
        private GlobalMapTileView GetCachedTile(int index)
        {
            if (!_tilesCache.AotAny())
                return null;

            var tile = _tilesCache.Find(ch => ch.TileIndex == index);

            if (tile != null)
            {
                tile.gameObject.SetActive(true);
                _tilesCache.Remove(tile);
            }

            return tile;
        }

        /// <summary>
        /// Checkerboard over 8-cell periods: index 0 when both coordinates are multiples of 8 or
        /// neither is, otherwise 1. For example (0,0) and (4,4) give 0, and (4,0) gives 1. A
        /// negative remainder such as -4 counts as not a multiple, so the pattern holds below zero.
        /// TileSprites therefore needs entries 0 and 1.
        /// </summary>
        private int GetTileIndex(MapPosStruct pos)
        {
            if (pos.X % 8 == 0 && pos.Y % 8 == 0
                || pos.X % 8 != 0 && pos.Y % 8 != 0)
            {
                return 0;
            }
            return 1;
        }
    }
}
