/*
 * Adds dragging of Container along the chosen axis to swipe detection. On release, an accepted
 * swipe goes only to OnSwiped, bypassing the Swiped event. Otherwise UpdatePosition tweens
 * Container to DestinationPosition using Tweener's duration and curve. If there is nothing to
 * tween, it calls OnFinishUpdatePosition at once. Subclasses supply the destination and the finish
 * hook.
 */
using System;
using UnityEngine;

namespace Assets.Views.Base.Common.Swipe
{
    public class SwipeMoveController : SwipeController
    {
        public Transform Container;
        public TweenPosition Tweener;
        protected virtual Vector3 DestinationPosition { get { return Vector3.zero; } }

        public override void OnDrag(Vector2 delta)
        {
            base.OnDrag(delta);
            if (this.Container == null) return;
            // Only the axis named by Movement moves, and z is reset to 0.
            var moveAt = new Vector3(Container.localPosition.x + (this.Movement == Movements.Horizontal ? delta.x : 0),
                                     Container.localPosition.y + (this.Movement == Movements.Vertical ? delta.y : 0),
                                     0);
            Container.localPosition = moveAt;
        }

        public virtual void UpdatePosition()
        {
            if (this.Container != null && this.Tweener != null && this.MustUpdate())
            {
                var tween = TweenPosition.Begin(Container.gameObject, Tweener.duration, DestinationPosition, Tweener.animationCurve);
                tween.AddOnFinished(this.OnFinishUpdatePosition);
            }
            else OnFinishUpdatePosition();
        }

        public override void OnPress(bool isPressed)
        {
            if (isPressed)
            {
                base.OnPress(true);
            }
            else
            {
                if (this.CanSwipe())
                {
                    this.OnSwiped(this.Direction);
                }
                else UpdatePosition();
            }
        }

        protected virtual void OnFinishUpdatePosition()
        {
        }

        protected bool MustUpdate()
        {
            // Compares only the moving axis, and any nonzero offset counts, so being 0.001 off
            // still starts a tween.
            return Math.Abs((Movement == Movements.Horizontal ? Container.localPosition.x - DestinationPosition.x : Container.localPosition.y - DestinationPosition.y)) > 0;
        }
    }
}
