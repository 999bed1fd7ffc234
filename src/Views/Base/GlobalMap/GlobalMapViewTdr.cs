/*
 * Connects the global map view model, taken from the scene manager on Awake, to its scene objects.
 * Each enable binds: both tile controllers jump to the context's stored positions, every layer is
 * bound to its context collection, and events are wired both ways. Controllers report camera moves
 * and visible-rect changes into the context, and the context's position events move the
 * controllers. The view also registers itself as the context's visibility checker and turns the
 * map camera on or off without deactivating the object. Disable and destroy undo all of it through
 * Unbind.
 */
using UnityEngine;
using Assets.Views.Base.Common;
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Controls.MainScene.Map;
using Assets.ViewModel.Base.Common.Navigation;
using System;
using Assets.Views.Base.Controls.MainScene.Map.Towers;

namespace Assets.Views.Base.GlobalMap
{
    [RequireComponent( typeof ( UIPanel ) )]
    public sealed class GlobalMapViewTdr : BaseView, IGentlyDisabler, IVisibilityChecker
    {
        /// <summary>
        /// Same object as the base view's Context; assigned once in Awake and null-checked by every
        /// handler.
        /// </summary>
        public GlobalMapContext Context { get; private set; }
        public MapChunksController ChunksController;
        public MapTilesController EmitterTilesController;
        public Camera MapCamera;
        /// <summary>
        /// Layer fields are scene references; Bind and Unbind dereference each one unconditionally,
        /// so all must be assigned.
        /// </summary>
        public GlobalMapSectorsLayer Sectors;
        public GlobalMapRaidsLayer Raids;
        public GlobalMapMinesLayer Mines;
        public GlobalMapMonstersLayer Monsters;
        /// <summary>
        /// Emitters is bound to TowerLocations and EmittersX3 to TowerLocationsPins, so the two
        /// instances share a type but show different collections.
        /// </summary>
        public GlobalMapEmittersLayer Emitters;
        public GlobalMapEmittersLayer EmittersX3;
        public GlobalMapTowerLocationsAreaController TowerLocationsArea;
        public GlobalMapUnitsLayer Units;
        public GlobalMapWonderLayer Wonder;
        public override bool HoldsContext { get { return false; } }

        protected override void Awake()
        {
            // Set before base.Awake so the base class already sees the context during its own
            // Awake.
            base.Context = this.Context = AppViewModel.SceneManager.MapSceneContext.GlobalMap;

            base.Awake();
        }

        protected override void OnEnabled()
        {
            this.Bind();
            // Camera components are switched on only after binding, and only when the object is
            // active.
            this.EnableGently();
        }

        protected override void OnDisabled()
        {
            this.Unbind();
        }

        protected override void OnDestroy()
        {
            // Unbind also runs on destroy; if OnDisabled already ran, the repeated event removals
            // do nothing, because removing a handler that is not attached has no effect on a C#
            // event.
            this.Unbind();
        }

        private void Bind()
        {
            if ( this.Context == null )
            {
                return;
            }

            this.SetTransformMatrix();

            // No tween here: on enable the map jumps straight to the stored position instead of
            // animating from wherever the camera was left.
            this.ChunksController.MoveMapToPosition( this.Context.CurrentNormalPosition, false );
            this.EmitterTilesController.MoveMapToPosition( this.Context.CurrentEmittersPosition, false );
            this.Sectors.Bind( this.Context.Sectors );
            this.Raids.Bind( this.Context.Raids );
            this.Mines.Bind( this.Context.Locations );
            this.Monsters.Bind( this.Context.Monsters );
            this.EmittersX3.Bind( this.Context.TowerLocationsPins );
            this.Emitters.Bind( this.Context.TowerLocations );
            this.TowerLocationsArea.Bind( this.Context );
            this.Units.Bind( this.Context.Units );
            this.Wonder.Bind( this.Context.Wonder );
            // From here, position changes in the context drive the controllers; the controller
            // subscriptions below carry camera changes back into the context.
            this.Context.MapNormalPositionChanged += this.OnMapNormalPositionChanged;
            this.Context.MapEmittersPositionChanged += this.OnMapEmitterPositionChanged;
            // Registers this view so the context can ask through IsVisible whether a point is on
            // screen; Unbind resets it to null.
            this.Context.VisibilityChecker.Set( this );

            this.ChunksController.CameraPositionChanged += this.OnCameraMapPositionChanged;
            this.ChunksController.MapRectChanged += this.OnMapRectChanged;
            this.EmitterTilesController.CameraPositionChanged += this.OnEmitterCameraPositionChanged;
            this.EmitterTilesController.MapRectChanged += this.OnEmitterMapRectChanged;
        }

        private void Unbind()
        {
            if ( this.Context == null )
            {
                return;
            }

            // The visibility checker is cleared first, so nothing asks this view for visibility
            // while teardown is under way.
            this.Context.VisibilityChecker.Set( null );
            this.Context.MapNormalPositionChanged -= this.OnMapNormalPositionChanged;
            this.Context.MapEmittersPositionChanged -= this.OnMapEmitterPositionChanged;
            // The context is cleared before the layers are unbound; keep this order when adding or
            // removing layers.
            this.Context.Clear();

            this.Sectors.Unbind();
            this.Raids.Unbind();
            this.Mines.Unbind();
            this.Monsters.Unbind();
            this.EmittersX3.Unbind();
            this.Emitters.Unbind();
            this.TowerLocationsArea.Unbind( this.Context );
            this.Units.Unbind();
            this.Wonder.Unbind();

            // Controller subscriptions are removed last, mirroring the order in which Bind added
            // them.
            this.ChunksController.CameraPositionChanged -= this.OnCameraMapPositionChanged;
            this.ChunksController.MapRectChanged -= this.OnMapRectChanged;
            this.EmitterTilesController.CameraPositionChanged -= this.OnEmitterCameraPositionChanged;
            this.EmitterTilesController.MapRectChanged -= this.OnEmitterMapRectChanged;
        }

        private void OnMapNormalPositionChanged( MapPosStruct pos, bool tween )
        {
            if ( this.Context == null )
            {
                return;
            }

            // The tween flag from the context decides whether the controller animates the camera
            // or snaps it.
            this.ChunksController.MoveMapToPosition( pos, tween );
        }

        private void OnMapEmitterPositionChanged( MapPosStruct pos )
        {
            if ( this.Context == null )
            {
                return;
            }

            // Emitter moves always snap; this event carries no tween flag.
            this.EmitterTilesController.MoveMapToPosition( pos, false );
        }


        private void OnCameraMapPositionChanged( MapPosStruct newPos )
        {
            if ( this.Context == null )
            {
                return;
            }

            // Writes the dragged position back into the context. MoveMapToPosition ignores a
            // position equal to its current one, so an echo of the same value does not move the
            // camera again.
            this.Context.CurrentNormalPosition.Set( newPos );
        }

        private void SetTransformMatrix()
        {
            // Stores a lambda rather than the matrix, so each caller reads the transform as it is
            // at call time, not as it was when binding.
            this.Context.LocalPointToWorld.Set( () => this.transform.localToWorldMatrix );
        }

        private void OnMapRectChanged( MapRectStruct rect )
        {
            if ( this.Context == null )
            {
                return;
            }

            // The rect is stored before RefreshMap is called, so the refresh works on the new
            // bounds.
            this.Context.CurrentNormalRect.Set( rect );
            this.Context.RefreshMap();
        }

        private void OnEmitterCameraPositionChanged( MapPosStruct newPos )
        {
            if ( this.Context == null )
            {
                return;
            }

            this.Context.CurrentEmittersPosition.Set( newPos );
        }

        private void OnEmitterMapRectChanged( MapRectStruct rect )
        {
            if ( this.Context == null )
            {
                return;
            }

            // Emitter rect changes refresh the whole map as well, not only the emitter layer.
            this.Context.CurrentEmittersRect.Set( rect );
            this.Context.RefreshMap();
        }

        /// <summary>
        /// The rect is in viewport coordinates, where 0 to 1 spans the camera view; a point at
        /// screen centre maps to (0.5, 0.5), which lies inside Rect(0, 0, 1, 1).
        /// </summary>
        public bool IsVisible( Vector3 position, Rect rect )
        {
            var viewportPosition = this.MapCamera.WorldToViewportPoint( position );
            return rect.Contains( viewportPosition );
        }

        #region IGentlyDisabler
        public void EnableGently()
        {
            // When the object itself is inactive the camera is left as it is; OnEnabled calls this
            // again once the object is active.
            if ( !this.gameObject.activeSelf )
                return;

            // Enables the camera and its UICamera component, which turns map rendering and input
            // back on while the hierarchy and bindings stay as they are.
            this.MapCamera.enabled = true;
            this.MapCamera.GetComponent<UICamera>().enabled = true;
        }

        public void DisableGently()
        {
            if ( !this.gameObject.activeSelf )
                return;

            // Mirrors EnableGently, switching off rendering and input without deactivating the
            // object, so OnDisabled and Unbind do not run.
            this.MapCamera.enabled = false;
            this.MapCamera.GetComponent<UICamera>().enabled = false;
        }
        #endregion
    }
}
