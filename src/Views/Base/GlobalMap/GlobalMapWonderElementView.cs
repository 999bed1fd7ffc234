/*
 * Places the wonder marker on the map whenever the context's View value changes. The position it
 * uses comes from OriginalPosition in emitter mode and from Position otherwise, and it is cached
 * so GetPosition can return it. Until the first successful update, GetPosition returns a default
 * position.
 */
using UnityEngine;
using Assets.ViewModel.Base.Controls.MainScene.Map;

namespace Assets.Views.Base.GlobalMap
{
    public class GlobalMapWonderElementView : GlobalMapElementView<GlobalMapWonderLocationContext>
    {
        /// <summary>
        /// Set per instance, for example in the scene, to pick which of the context's two positions
        /// this view uses.
        /// </summary>
        public bool EmitterMode;
        private MapPosStruct _mapPosition;

        public GlobalMapWonderElementView()
        {
        }

        protected override void OnMapPosChanged()
        {
            // Does nothing until the context, its View property and the View value all exist, so
            // an early change notification leaves the object unplaced.
            if ( this.Context != null && this.Context.View != null && this.Context.View.Value != null )
            {
                this.gameObject.name = this.Context.View.Value.Name;

                MapPosStruct pos = this.EmitterMode ? this.Context.OriginalPosition.Value : this.Context.Position.Value;
                // Cached before the base position action runs, so GetPosition already returns the
                // new value if that action reads it.
                this._mapPosition = pos;
                this.OnPositionAction( this.gameObject, pos );
            }
        }


        protected override void SubscribePosChanged()
        {
            if ( this.Context != null && this.Context.View != null )
            {
                // Listens to View changes rather than to position changes, so a new position alone
                // does not move the marker until View changes too.
                this.Context.View.OnChange += this.OnMapPosChanged;
            }
        }

        protected override void UnsubscribePosChanged()
        {
            if ( this.Context != null && this.Context.View != null )
            {
                this.Context.View.OnChange -= this.OnMapPosChanged;
            }
        }

        public override MapPosStruct GetPosition()
        {
            return this._mapPosition;
        }
    }
}
