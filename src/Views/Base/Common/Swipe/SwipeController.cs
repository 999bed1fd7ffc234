/*
 * Turns press and drag callbacks into one swipe along a single axis. OnPress(true) records the
 * start time and clears the distance. OnDrag adds each delta's component on the chosen axis and
 * sets Direction from the sign of the total. OnPress(false) raises the swipe if CanSwipe accepts
 * it. Subclasses override OnSwiped, and other code can listen to the Swiped event.
 */
using System;
using Assets.Views.Common.Utils;
using UnityEngine;

namespace Assets.Views.Base.Common.Swipe
{
	public class SwipeController : InstantiateInitBehaviour
	{
		public enum Directions
		{
            Up,
            Down,
			Left,
			Right
		}

        public enum Movements
        {
            Horizontal,
            Vertical
        }

		public delegate void SwipeDelegate(Directions direction);
		public event SwipeDelegate Swiped;

		public SwipeController.Movements Movement;
		public float MinTimeResponseValue = 0.3f;
		protected float MinDistanceResponseValue = 40f;
		private const float NotSwipeDistance = 5f;

		protected Directions Direction { get; private set; }

		private float _swipeTime;
		private float _distance;

        public virtual void OnDrag(Vector2 delta)
        {
            // This is a running sum, so dragging back reduces it. A total of zero yields Left or
            // Down.
            this._distance += this.Movement == Movements.Horizontal ? delta.x : delta.y;
			this.Direction = this.Movement == Movements.Horizontal
			    ? (this._distance > 0 ? Directions.Right : Directions.Left)
			    : (this._distance > 0 ? Directions.Up : Directions.Down);
        }

		public virtual void OnPress(bool isPressed)
		{
		    if (isPressed)
		    {
		        this._swipeTime = Time.time;
		        this._distance = 0;
		    }
            else if (this.CanSwipe())
		    {
                this.RaiseSwiped(this.Direction);
            }
		}

        public virtual void OnSwiped(Directions direction) { }

		private void RaiseSwiped(Directions direction)
		{
			this._distance = 0;
			this.OnSwiped(Direction);
			if (this.Swiped != null)
			{
				this.Swiped(direction);
			}
		}

		protected bool CanSwipe()
		{
			float distance = Math.Abs(this._distance);
			// Accepts a quick flick (within MinTimeResponseValue seconds and over 5 units) or any
			// drag beyond MinDistanceResponseValue. E.g. 20 units after 0.5 s fails, but 20 units
			// after 0.2 s passes.
			return
				(this.Movement == Movements.Horizontal
				    ? (this.Direction == Directions.Right || this.Direction == Directions.Left)
				    : (this.Direction == Directions.Up || this.Direction == Directions.Down))
                &&	((Time.time - this._swipeTime <= this.MinTimeResponseValue && distance > NotSwipeDistance) ||
				     distance > this.MinDistanceResponseValue);
		}
	}
}
