using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.ViewModel.Base.Controls.MainScene.Map;
using Assets.Views.Base.Common.Cameras;
using Assets.Views.Base.Controls.MainScene.Map.Controls;
using Assets.Views.Common.Cameras;
using Assets.Views.Controls.MainScene.Map;
using UnityEngine;

namespace Assets.Views.Base.Controls.MainScene.Map
{
    /// <summary>
    /// Scrolls the global map, keeping tile views only for cells near the view and reusing hidden
    /// ones from pools keyed by tile index or emptiness id.
    /// </summary>
    public class GlobalMapScrollViewController : MonoBehaviour
    {
        private const float DelayTime = 0.3f;

        public DragCamera View;
        public UIWidget Container;
        public GameObject Template;
        public GameObject EmptinessTemplate;
        public UIPanel Panel;
        public BoxCollider ViewBounds;
        public Vector2 TileSize;
        public int TopMenusHeight;
        public int BottomMenusHeight;
        public CellSizeType CellType;

        public enum CellSizeType
        {
            Normal,
            Towers
        }

        [HideInInspector] public List<Sprite> TileSprites;
        /// <summary>
        /// Fraction of the visible rect size added on each side of CurrentRect; for example, 0.5 on
        /// a 4-cell-wide view adds 2 cells per side.
        /// </summary>
        public float AdditionalRectSpace = 0.5f;//percent value
        public int AdditionalTileCount = 1;

        /// <summary>
        /// A tile lives in exactly one of _showingObjects and _cache; the same split holds for the
        /// empties lists.
        /// </summary>
        private readonly List<GlobalMapTileView> _showingObjects = new List<GlobalMapTileView>();
        private readonly List<GlobalMapTileView> _cache = new List<GlobalMapTileView>();
        private readonly List<GlobalMapEmptySpaceView> _showingEmpties = new List<GlobalMapEmptySpaceView>();
        private readonly List<GlobalMapEmptySpaceView> _emptiesCache = new List<GlobalMapEmptySpaceView>();

        private MapPosStruct _currentPos;
        private MapRectStruct _currentRect;
        private MapRectStruct _currentTileRect;
        private MapRectStruct _visibleRect;
        private float? _delayStartTime;
        private Transform _viewTransform;

        #region Properties

        public event Action DragStarted;
        public event Action DragFinished;
        public event Action MapRectChanged;
        public event Action PositionChanged;

        public MapRectStruct CurrentRect
        {
            get { return _currentRect; }
        }

        public  MapRectStruct VisibleRect
        {
            get { return _visibleRect; }
        }

        public float CurrentScale { get; private set; }

        public float MaxScale { get; private set; }

        public MapPosStruct CurrentPosition
        {
            get { return _currentPos; }
            set
            {
                if (_currentPos.Equals(value))
                {
                    return;
                }

                _currentPos = value;
                if (gameObject.activeSelf && gameObject.activeInHierarchy)
                {
                    UpdateMap();
                }
            }
        }

        public Vector3 CurrentOffset { get; set; }

        private int CellSize {
            // Pixels per map cell; this converts between view positions and map positions.
            get { return (CellType == CellSizeType.Normal) ? 300 : 10; }
        }

        private float ZoomAdditionalRectSpace
        {
            // In Towers mode the loaded margin grows as the zoom moves away from MaxScale.
            get { return CellType == CellSizeType.Towers ? Math.Abs(CurrentScale - MaxScale) : 0; }
        }

        private Transform ViewTransform
        {
            get { return _viewTransform ?? (_viewTransform = View.transform); }
        }

        public bool isViewDragMove { get; private set; }

        #endregion

        #region Unity methods

        protected void Awake()
        {
            if (TileSprites == null || TileSprites.Count == 0)
            {
                // Fails early because GetTileIndex needs at least one sprite to pick tiles.
                throw new InvalidOperationException("Tile Textures list not inited");
            }
        }

        protected void OnEnable()
        {
            View.OnCameraDrag += ScrollViewOnDrag;
            View.OnCameraMoveFinished += ScrollViewOnMoveFinished;
            View.OnCameraDragFinished += ScrollViewOnDragFinished;

            UpdateMap();
        }

        protected void OnDisable()
        {
            View.OnCameraDrag -= ScrollViewOnDrag;
            View.OnCameraMoveFinished -= ScrollViewOnMoveFinished;
            View.OnCameraDragFinished -= ScrollViewOnDragFinished;
        }

        protected void Update()
        {
            if (isViewDragMove)
            {
                ScrollViewOnRelativeMove();
            }
        }

        protected void LateUpdate()
        {
            ProcessDelayedRaise();
        }
        #endregion

        #region Main Logic

        [ContextMenu("UpdateMap")]
        public void UpdateMap()
        {
            View.StopMoveCamera();

            // Centres the view on the middle of the cell; for example, cell (2,3) with CellSize
            // 300 gives (750,1050).
            ViewTransform.localPosition = new Vector3(_currentPos.X + 0.5f, _currentPos.Y + 0.5f)*CellSize;
            RefreshMapRect(true);
            RefreshMap();
        }

        private void RefreshMap()
        {
            var viewRect = GetViewRect();

            // The old rect is kept so tiles are rebuilt only when the expanded tile rect actually
            // changes.
            var localRect = _currentTileRect;
            FillRect(ref _currentTileRect, viewRect, TileSize);
            //expant tile rect
            _currentTileRect.X1 -= AdditionalTileCount;
            _currentTileRect.X2 += AdditionalTileCount;
            _currentTileRect.Y1 -= AdditionalTileCount;
            _currentTileRect.Y2 += AdditionalTileCount;

            if (localRect.Equals(_currentTileRect))
            {
                return;
            }

            FillTileRect(_currentTileRect);
        }

        protected void OnCameraZoomed(ZoomCamera zoom)
        {
            CurrentScale = zoom.Zoom;
            MaxScale = zoom.MaxZoom;

            RefreshMapRect(false);
            RefreshMap();
        }

        #endregion

        #region Event callbacks

        private void ScrollViewOnDrag()
        {
            if (isViewDragMove) return;
            // Restarts the once-per-second rect refresh for the length of a drag; it is stopped
            // when the camera move finishes.
            StopCoroutine("RefreshMapRectCoroutine");
            StartCoroutine("RefreshMapRectCoroutine");
            if(DragStarted != null) DragStarted();
            isViewDragMove = true;
        }

        private void ScrollViewOnMoveFinished()
        {
            StopCoroutine("RefreshMapRectCoroutine");
            isViewDragMove = false;

            RefreshMapRect(true);
        }

        private void ScrollViewOnDragFinished()
        {
            RefreshMapRect(true);
            if(DragFinished != null) DragFinished();
        }

        private void ScrollViewOnRelativeMove()
        {
            RefreshPosition();
            RefreshMap();
        }

        #endregion

        #region Utils

        private void RefreshPosition()
        {
            var offset = ViewTransform.localPosition;
            var pos = new MapPosStruct();

            // Inverse of the centring in UpdateMap; the int cast truncates toward zero, so small
            // negative offsets map to cell 0.
            pos.X = (int) ((offset.x - CellSize*0.5f)/CellSize);
            pos.Y = (int) ((offset.y - CellSize*0.5f)/CellSize);
            if (pos.Equals(_currentPos))
            {
                return;
            }

            _currentPos = pos;
            if (PositionChanged != null) PositionChanged();
        }

        private void RefreshMapRect(bool force)
        {
            Rect viewRect = GetViewRect();
            // Only the margin-extended CurrentRect decides hasChanges; VisibleRect is refreshed
            // with no margin.
            var hasChanges = FillRect(ref _currentRect, viewRect, new Vector2(CellSize, CellSize), AdditionalRectSpace + ZoomAdditionalRectSpace);
            FillRect(ref _visibleRect, viewRect, new Vector2(CellSize, CellSize));
            if (hasChanges && EmptinessTemplate != null)
            {
                // Empties are laid out 3 cells beyond the visible rect so they reach past the
                // screen edges.
                FillEmptinessRect(MapRectStruct.AddArea(_visibleRect, 3));
            }

            // A forced refresh raises MapRectChanged at once and cancels any pending delayed
            // raise.
            if (force)
            {
                _delayStartTime = null;
                if (MapRectChanged != null)
                {
                    MapRectChanged();
                }
                return;
            }
            
            if (hasChanges)
            {
                // Otherwise the event is raised in LateUpdate once DelayTime has passed without
                // the timer being cleared.
                _delayStartTime = 0.0f;
            }
        }

        private IEnumerator RefreshMapRectCoroutine()
        {
            while (true)
            {
                yield return new WaitForSeconds(1f);
                RefreshMapRect(true);
            }
        }

        private void FillTileRect(MapRectStruct rect)
        {
            ClearOutside(rect);
            var x = 0;
            var y = 0;

            // Walks the rect row by row and creates views only for cells that have none.
            for (var i = 0; i < rect.Width*rect.Height; i++)
            {
                var pos = new MapPosStruct();
                pos.X = x + rect.X1;
                pos.Y = y + rect.Y1;

                if (FindTileAtPos(pos) == null)
                {
                    
                    PositionObj(pos);
                }
                if (x == (rect.Width - 1))
                {
                    x = 0;
                    y++;
                }
                else
                {
                    x++;
                }
            }
        }

        private void ClearOutside(MapRectStruct rect)
        {
            for (var i = 0; i < _showingObjects.Count; )
            {
                var tile = _showingObjects[i];
                var pos = tile.CurrentMapPos;
                // A tile covers one cell; tiles not wholly inside the rect go back to the cache.
                var tileRect = new MapRectStruct
                                   {
                                       X1 = pos.X, 
                                       Y1 = pos.Y, 
                                       X2 = pos.X + 1, 
                                       Y2 = pos.Y + 1
                                   };
                if (!rect.Contains(tileRect))
                {
                    _cache.Add(tile);
                    tile.gameObject.SetActive(false);
                    _showingObjects.RemoveAt(i);
                }
                else
                {
                    i++;
                }
            }
        }

        private void FillEmptinessRect(MapRectStruct tileRect)
        {
            ClearEmptiesOutside(tileRect);
            var rect = new MapRectStruct();
            //tile count step for 30x30 tile blocks
            int emptinessOffsetX = tileRect.X1%30;
            int emptinessOffsetY = tileRect.Y1%30;
            rect.X1 = emptinessOffsetX >= 0 ? emptinessOffsetX : 30 + emptinessOffsetX;
            rect.Y1 = emptinessOffsetY >= 0 ? emptinessOffsetY : 30 + emptinessOffsetY;
            rect.X2 = rect.X1 + tileRect.Width;
            rect.Y2 = rect.Y1 + tileRect.Height;

            // Maps block-local coordinates back to map coordinates.
            var offsetX = tileRect.X1 - rect.X1;
            var offsetY = tileRect.Y1 - rect.Y1;

            for (var x = rect.X1; x < rect.X2;)
            {
                // Steps stop at 30-block borders so each piece falls inside a single block.
                var xStep = GetEmptinessStep(x, rect.X2);
                if (xStep <= 0) break;
                for (var y = rect.Y1; y < rect.Y2;)
                {
                    var yStep = GetEmptinessStep(y, rect.Y2);
                    if (yStep <= 0) break;

                    var destinationRect = new MapRectStruct();
                    destinationRect.X1 = x % 30;
                    destinationRect.Y1 = y % 30;
                    destinationRect.X2 = destinationRect.X1 + xStep;
                    destinationRect.Y2 = destinationRect.Y1 + yStep;

                    for (var i = 0; i < GlobalMapUtils.EmptinessPositions.Count; i++)
                    {
                        var pos = GlobalMapUtils.EmptinessPositions[i];
                        if (!destinationRect.Contains(pos)) continue;

                        var truePos =
                            new MapPosStruct
                                {
                                    X = offsetX + x - destinationRect.X1 + pos.X,
                                    Y = offsetY + y - destinationRect.Y1 + pos.Y
                                };
                        
                        //skip added
                        var emptinessView = _showingEmpties.Find(v => truePos.Equals(v.CurrentPosition));
                        // Skips cells that already show an emptiness, so repeated fills don't
                        // stack duplicates.
                        if (emptinessView != null) continue;
                        AddEmptiness(truePos, GlobalMapUtils.GetEmptinessId(i));
                    }
                    y += yStep;
                }
                x += xStep;
            }
        }

        private int GetEmptinessStep(int x, int maxX)
        {
            // Distance to the next multiple of 30, capped at maxX; for example, x=25 and maxX=70
            // gives 5.
            return Mathf.Min(30 * (1 + x / 30), maxX) - x;
        }

        private void AddEmptiness(MapPosStruct pos, int id)
        {
            GlobalMapEmptySpaceView emptiness;
            // Reuses only a cached view with the same emptiness id, so Init is never called twice.
            var cacheIndex = _emptiesCache.FindLastIndex(v => v.EmptinessId == id);
            if (cacheIndex == -1)
            {
                emptiness = NGUITools.AddChild(Container.gameObject, EmptinessTemplate).GetComponent<GlobalMapEmptySpaceView>();
                emptiness.Init(id);
            }
            else
            {
                emptiness = _emptiesCache[cacheIndex];
                _emptiesCache.RemoveAt(cacheIndex);
            }
            emptiness.gameObject.SetActive(true);
            emptiness.SetPosition(pos);
            _showingEmpties.Add(emptiness);
        }

        private void ClearEmptiesOutside(MapRectStruct rect)
        {
            for (var i = 0; i < _showingEmpties.Count; )
            {
                var empty = _showingEmpties[i];
                var pos = empty.CurrentPosition;
                // Emptiness art spreads one cell beyond its position, so it is kept while that
                // wider area still touches the rect.
                var tileRect = new MapRectStruct
                {
                    X1 = pos.X - 1,//Map Emptiness overstep
                    X2 = pos.X + 2,//Map Emptiness overstep
                    Y1 = pos.Y - 1,//Map Emptiness overstep
                    Y2 = pos.Y + 2//Map Emptiness overstep
                };
                if (!rect.Intersects(tileRect))
                {
                    _emptiesCache.Add(empty);
                    empty.gameObject.SetActive(false);
                    _showingEmpties.RemoveAt(i);
                }
                else
                {
                    i++;
                }
            }
        }

        private GlobalMapTileView FindTileAtPos(MapPosStruct pos)
        {
            return _showingObjects.FirstOrDefault(tile => tile.CurrentMapPos.Equals(pos));
        }

        private int GetTileIndex(MapPosStruct pos)
        {
            if (TileSprites == null || TileSprites.Count == 0)
            {
                throw new InvalidOperationException("Tile Textures are not inited!");
            }
            int textureAmount = TileSprites.Count;
            return textureAmount <= 1
                       ? 0
                       : GlobalMapUtils.GetRandomTileIndex(pos, textureAmount);
        }

        private void PositionObj(MapPosStruct pos)
        {
            // The sprite index depends on position, and a cached view is reused only when its
            // index matches.
            var freeObj = GetFreeeGameObject(GetTileIndex(pos));
            freeObj.Set(pos);
        }

        private GlobalMapTileView GetFreeeGameObject(int tileIndex)
        {
            if (tileIndex < 0 || tileIndex >= TileSprites.Count)
            {
                throw new InvalidOperationException("Wrong tile index counted");
            }

            GlobalMapTileView result = GetFreeFromCache(tileIndex);

            if (result == null)
            {
                var obj = Instantiate(Template);
                if (obj == null)
                {
                    // A failed instantiate returns null, and PositionObj does not check for it.
                    return null;
                }

                result = obj.GetComponent<GlobalMapTileView>();
                if (result == null)
                {
                    return null;
                }

                result.Init(Container.transform, TileSprites[tileIndex], tileIndex, TileSize);
            }
            else
            {
                result.gameObject.SetActive(true);
            }

            _showingObjects.Add(result);
            return result;
        }

        private GlobalMapTileView GetFreeFromCache(int tileIndex)
        {
            int index = _cache.FindIndex(tile => tile.TileIndex == tileIndex);
            if (index == -1)
            {
                return null;
            }

            GlobalMapTileView result = _cache[index];
            _cache.RemoveAt(index);
            return result;
        }

        public Rect GetViewRect()
        {
            var centralPos = ViewTransform.localPosition;
            // The view size scales with the camera's x scale and uses the collider's size in that
            // space.
            var viewSize = ViewBounds.size* ViewTransform.localScale.x;
            
            // The rect leaves out the top and bottom menu bands so hidden areas don't count as
            // visible.
            return new Rect(centralPos.x - viewSize.x/2, 
                centralPos.y - viewSize.y/2 + TopMenusHeight, 
                viewSize.x, viewSize.y - TopMenusHeight - BottomMenusHeight);
        }
        #endregion

        #region Static utils
        private static bool FillRect(ref MapRectStruct rect, Rect pixelRect, Vector2 cellSize, float additionalScreenMultiplier)
        {

            var oldX1 = rect.X1;
            var oldX2 = rect.X2;
            var oldY1 = rect.Y1;
            var oldY2 = rect.Y2;
            
            FillRect(ref rect, pixelRect, cellSize);
            if (additionalScreenMultiplier > 0)
            {
                // The border is truncated to whole cells; for example, width 5 with 0.5 gives 2.
                var xBorderBounds = (int)((rect.Width) * additionalScreenMultiplier);
                var yBorderBounds = (int)((rect.Height) * additionalScreenMultiplier);
                rect.X1 -= xBorderBounds;
                rect.Y1 -= yBorderBounds;
                rect.X2 += xBorderBounds;
                rect.Y2 += yBorderBounds;
            }

            return rect.X1 != oldX1 || rect.X2 != oldX2 || rect.Y1 != oldY1 || rect.Y2 != oldY2;
        }

        private static void FillRect(ref MapRectStruct rect, Rect pixelRect, Vector2 cellSize)
        {
            // Floor and ceiling make the rect cover every cell the pixel rect touches, even
            // partly.
            rect.X1 = (int) Math.Floor(pixelRect.xMin/cellSize.x);
            rect.Y1 = (int) Math.Floor(pixelRect.yMin/cellSize.y);
            rect.X2 = (int) Math.Ceiling(pixelRect.xMax/cellSize.x);
            rect.Y2 = (int) Math.Ceiling(pixelRect.yMax/cellSize.y);
        }


        private void ProcessDelayedRaise()
        {
            if (!_delayStartTime.HasValue)
            {
                return;
            }
            _delayStartTime += Time.deltaTime;
            if (_delayStartTime.Value > GlobalMapScrollViewController.DelayTime)
            {
                if (MapRectChanged != null)
                {
                    MapRectChanged();
                }
                _delayStartTime = null;
            }
        }

        public static Vector3 MapPosToScrollViewPosition(MapPosStruct position, int pCellSize)
        {
            return new Vector3(
                (position.X + 0.5f) * pCellSize,
                (position.Y + 0.5f) * pCellSize);
        }

        #endregion
    }
}
