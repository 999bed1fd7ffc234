/*
 * Base behaviour that keeps a dragged map camera and a grid of tiles in step. Outside requests go
 * through MoveMapToPosition, which records the target in an ElementPosition and queues a snap or
 * tween for the next Update. Drag and momentum callbacks go the other way: they turn the camera's
 * local position into map coordinates, raise CameraPositionChanged and, when the surrounding grid
 * rect changes, rebuild tiles and schedule a delayed MapRectChanged. Subclasses supply the cell
 * size, grid step, tile handling and rect calculation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Assets.Model.Base.Gameplay.Static;
using Assets.Views.Common.Cameras;

namespace Assets.Views.Base.GlobalMap
{
    public abstract class MapBaseController : MonoBehaviour
    {
        /// <summary>
        /// Computed in Awake from the camera's starting z and pitch; every camera-to-map conversion
        /// subtracts or adds its y.
        /// </summary>
        private Vector3 _cameraInitialPosition;

        /// <summary>
        /// Null until first needed and again after OnDisable; several members create it lazily
        /// using GridStepValue.
        /// </summary>
        private ElementPosition _currentPos;
        private ViewModel.Base.Controls.MainScene.Map.MapRectStruct _currentGridRect;

        /// <summary>
        /// At most one pending update; Update runs it once and clears it, so several
        /// MoveMapToPosition calls in one frame collapse into the last one.
        /// </summary>
        private Action _updateMapAction;

        public DragCamera View;
        public abstract int CellSizeValue { get; }
        public abstract int GridStepValue { get; }

        public abstract void UpdateTiles();
        public abstract void Clear();
        public abstract ViewModel.Base.Controls.MainScene.Map.MapRectStruct GetSurroundingGridRect( ViewModel.Base.Controls.MainScene.Map.MapPosStruct pos );
        public abstract void PositionElement( GameObject obj, ViewModel.Base.Controls.MainScene.Map.MapPosStruct pos );

        public event Action<ViewModel.Base.Controls.MainScene.Map.MapPosStruct> CameraPositionChanged;
        public event Action<ViewModel.Base.Controls.MainScene.Map.MapRectStruct> MapRectChanged;

        public event Action DragStarted;
        public event Action DragFinished;

        public virtual void OnElementViewRemoved( GameObject obj ) { }
        protected virtual void OnAwaken() { }
        protected virtual void OnEnabled() { }
        protected virtual void OnDisabled() { this.Clear(); }
        protected virtual void OnDestroyed() { }

        /// <summary>
        /// Only records the target. The camera moves in the next Update, so it is safe to call
        /// while the controller is still being set up.
        /// </summary>
        public void MoveMapToPosition( ViewModel.Base.Controls.MainScene.Map.MapPosStruct pos, bool tween )
        {
            if ( this._currentPos == null )
            {
                this._currentPos = new ElementPosition( this.GridStepValue );
            }

            // Returns early while inactive, after creating the position object; OnEnable later
            // runs UpdateMap on whatever position is stored.
            if ( !this.gameObject.activeSelf || !this.gameObject.activeInHierarchy )
            {
                return;
            }

            if ( this._currentPos.IsInitialized )
            {
                // A repeated request for the current position queues nothing, which stops an
                // echoed position event from restarting a tween.
                if ( this._currentPos.WorldPosition.Equals( pos ) )
                {
                    return;
                }

            }

            this._currentPos.SetPosition( pos );

            if ( tween )
            {
                // If both kinds of move are requested in one frame, only the last assignment takes
                // effect.
                this._updateMapAction = this.TweenMap;
            }
            else
            {
                this._updateMapAction = this.UpdateMap;
            }
        }

        public ViewModel.Base.Controls.MainScene.Map.MapPosStruct GetCurrentPosition()
        {
            if ( this._currentPos != null )
            {
                return this._currentPos.WorldPosition;
            }

            // Creates a fresh position lazily, so callers never receive null.
            this._currentPos = new ElementPosition( this.GridStepValue );
            return this._currentPos.WorldPosition;
        }

        public ViewModel.Base.Controls.MainScene.Map.MapPosStruct CurrentGridPosition
        {
            get
            {
                if ( this._currentPos != null )
                {
                    return this._currentPos.GridPosition;
                }

                // When no position exists yet, the getter creates one and returns its
                // WorldPosition.
                this._currentPos = new ElementPosition( this.GridStepValue );
                return this._currentPos.WorldPosition;
            }
        }

        public ViewModel.Base.Controls.MainScene.Map.MapRectStruct CurrentGridRect
        {
            get
            {
                return this._currentGridRect;
            }
        }

        protected void Awake()
        {
            // The camera's initial offset must be known before any position conversion, so this
            // runs before subclass initialisation.
            this.InitCamareInitialPosition();
            this.OnAwaken();
        }

        protected void OnEnable()
        {
            // The drag events are attached on enable and removed on disable, so an inactive
            // controller ignores camera input.
            this.View.OnCameraDrag += this.OnCameraDrag;
            this.View.OnCameraDragFinished += this.OnCameraDragFinished;
            this.View.OnCameraMovedWithMomentum += this.OnCameraMovedWithMomentum;
            // Places the camera and tiles for the stored position as soon as the controller is
            // enabled.
            this.UpdateMap();
            this.OnEnabled();
        }

        protected void OnDisable()
        {
            this.View.OnCameraDrag -= this.OnCameraDrag;
            this.View.OnCameraDragFinished -= this.OnCameraDragFinished;
            this.View.OnCameraMovedWithMomentum -= this.OnCameraMovedWithMomentum;
            // Dropping the position and resetting the rect to default makes the next enable treat
            // every rect as new, so tiles are rebuilt.
            this._currentPos = null;
            this._currentGridRect = new ViewModel.Base.Controls.MainScene.Map.MapRectStruct();
            this.OnDisabled();
        }

        protected void OnDestroy()
        {
            this.OnDestroyed();
        }


        protected void Update()
        {
            // Pending moves run in the frame loop, not at the moment they are requested.
            if ( this._updateMapAction != null )
            {
                this._updateMapAction();
                this._updateMapAction = null;
            }
        }

        void OnCameraMovedWithMomentum()
        {
            // Nothing is raised unless the camera crossed into a different map coordinate, so
            // small moves within one coordinate stay silent.
            if ( !this.UpdatePosition() )
            {
                return;
            }

            if ( this.UpdateRectangle() )
            {
                this.UpdateTiles();
            }

            if ( this.CameraPositionChanged != null )
            {
                this.CameraPositionChanged( this._currentPos.WorldPosition );
            }
        }

        void OnCameraDrag()
        {
            // DragStarted fires on every drag callback, not once per gesture.
            if ( this.DragStarted != null )
            {
                this.DragStarted();
            }

            if ( !this.UpdatePosition() )
            {
                return;
            }

            if ( this.UpdateRectangle() )
            {
                this.UpdateTiles();
            }

            if ( this.CameraPositionChanged != null )
            {
                this.CameraPositionChanged( this._currentPos.WorldPosition );
            }
        }

        void OnCameraDragFinished()
        {
            if ( this.DragFinished != null )
            {
                this.DragFinished();
            }
        }

        bool UpdatePosition()
        {
            // Turns the camera's local position into map units by scaling with GridStepValue /
            // CellSizeValue and truncating. For example, with GridStepValue 10, CellSizeValue 50
            // and x 125: 125 × 10 / 50 = 25. Y is measured from the initial camera height.
            Vector3 position = this.View.transform.localPosition;
            ViewModel.Base.Controls.MainScene.Map.MapPosStruct newMapPos=new ViewModel.Base.Controls.MainScene.Map.MapPosStruct
            {
                X = ( int )( position.x * this.GridStepValue / this.CellSizeValue ),
                Y = ( int )( ( position.y - this._cameraInitialPosition.y ) * this.GridStepValue / this.CellSizeValue )
            };

            if ( newMapPos.Equals( this._currentPos.WorldPosition ) )
            {
                return false;
            }

            this._currentPos.SetPosition( newMapPos );
            return true;
        }

        bool UpdateRectangle()
        {
            // The rect is found from the grid position, so it changes only when the camera enters
            // a new grid cell.
            ViewModel.Base.Controls.MainScene.Map.MapRectStruct newRect = this.GetSurroundingGridRect( this.CurrentGridPosition );
            if ( newRect.Equals( this._currentGridRect ) )
            {
                return false;
            }

            this._currentGridRect = newRect;

            // Stopping and restarting by name debounces the notification: rapid rect changes
            // produce one MapRectChanged, sent MinMapRefreshTime seconds after the last change.
            this.StopCoroutine( "RefreshMapRectCoroutine" );
            this.StartCoroutine( "RefreshMapRectCoroutine" );

            return true;
        }

        IEnumerator RefreshMapRectCoroutine()
        {
            // The loop body runs once, because of the break below; the wait is the only delay.
            while ( true )
            {
                yield return new WaitForSeconds( ( float ) StaticData.Current.MinMapRefreshTime );

                if ( this.MapRectChanged != null )
                {
                    // Converts the grid rect back to map units. With GridStepValue 10, a grid span
                    // X1 = 2, X2 = 5 is reported as 20 to 50.
                    this.MapRectChanged( new ViewModel.Base.Controls.MainScene.Map.MapRectStruct
                    {
                        X1 = this._currentGridRect.X1 * this.GridStepValue,
                        X2 = this._currentGridRect.X2 * this.GridStepValue,
                        Y1 = this._currentGridRect.Y1 * this.GridStepValue,
                        Y2 = this._currentGridRect.Y2 * this.GridStepValue
                    } );
                }
                break;
            }

            yield return null;
        }

        private void UpdateMap()
        {
            // Snaps the camera, then rebuilds tiles only when the surrounding rect actually
            // changed.
            this.UpdateCamera( false );

            if ( this.UpdateRectangle())
            {
                this.UpdateTiles();
            }
        }

        private void TweenMap()
        {
            this.UpdateCamera( true );

            if (this.UpdateRectangle())
            {
                this.UpdateTiles();
            }
        }

        void UpdateCamera( bool tween )
        {
            // Any running drag momentum or tween is stopped first, so it cannot pull the camera
            // away from the new position.
            this.View.StopMoveCamera();

            // When no position has been set yet, for example right after OnEnable, the camera
            // stays where it is.
            if ( this._currentPos == null )
            {
                return;
            }

            Vector3 position = this.GetFixedCameraPositionWithElementHeight();

            if ( tween )
            {
                this.View.MoveCameraWithTweener( position, null );
            }
            else
            {
                this.View.transform.localPosition = position;
            }
        }

        void InitCamareInitialPosition()
        {
            Vector3 position = this.View.transform.localPosition;

            // On the only call, from Awake, the field is still zero, so the offset is always
            // computed there.
            if ( position.x > 0.0001f && this._cameraInitialPosition != Vector3.zero )
            {
                return;
            }

            Vector3 rotation = this.View.transform.eulerAngles;

            // y = |z| × tan(pitch). A camera at z = -100 with a 45° x rotation gives y = 100,
            // which is the shift that keeps the tilted camera centred on the map origin.
            double y = Math.Abs( position.z )* Math.Tan( rotation.x * Math.PI / 180 );

            this._cameraInitialPosition = new Vector3( 0, ( float ) y, position.z );
        }

        private Vector3 GetFixedCameraPositionWithElementHeight()
        {
            // Camera x and y come from the grid cell plus its in-cell offset, times CellSizeValue;
            // z adds the map position's Z to the initial depth.
            Vector3 resultPosition = new Vector3
            {
                x = ( this._currentPos.GridPosition.X + this._currentPos.Offset.x ) * this.CellSizeValue,
                y = ( this._currentPos.GridPosition.Y + this._currentPos.Offset.y ) * this.CellSizeValue + this._cameraInitialPosition.y,
                z = this._cameraInitialPosition.z + this._currentPos.WorldPosition.Z
            };

            var cellSize = StaticData.Current.MapData.GridStep;
            // The terrain lookup builds its grid position with the map data's GridStep, not with
            // this controller's GridStepValue.
            var worldElementPos = new ElementPosition( this._currentPos.WorldPosition, cellSize );
            var chunkPosition = MapChunksController.GetChunkPos( worldElementPos.GridPosition );
            var chunkData = StaticData.Current.MapData.Chunks[ MapChunksController.CalculateChunkIndex( chunkPosition ) ];

            int newElementZPos;

            // A location's own height takes precedence; the sector height from the chunk's tiles
            // is used only when the location has none.
            if (
                    !ChunkControlView.TryGetLocationHeight( worldElementPos, chunkPosition, out newElementZPos )
            )
            {
                newElementZPos = ChunkControlView.GetSectorHeight( worldElementPos, chunkPosition, StaticData.Current.MapData.ChunkSize, chunkData.Tiles );
            }

            if ( newElementZPos != 0 )
            {

                // Raises the camera by height × tan(pitch) so the tilted view stays centred on the
                // raised element; at 45° a height of 4 adds 4 to y.
                resultPosition.y += newElementZPos * ( float ) Math.Tan( this.View.transform.eulerAngles.x * Math.PI / 180 );
            }

            return resultPosition;
        }
    }
}
