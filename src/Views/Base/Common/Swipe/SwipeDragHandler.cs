/*
 * Forwards drag deltas and press state to a SwipeController before the base DragHandler handles
 * them, so one dragged element also drives swipe detection. Start searches parents for a
 * controller only when the flag is set and none is assigned.
 */
using Assets.Views.Common.Buttons;
using UnityEngine;

namespace Assets.Views.Base.Common.Swipe
{
    public class SwipeDragHandler : DragHandler
    {
        public SwipeController SwipeController;
        public bool SearchSwipeControllerInParent = false;

        protected void Start()
        {
            if (this.SearchSwipeControllerInParent && this.SwipeController == null)
            {
                this.SwipeController = GetComponentInParent<SwipeController>();
            }
        }

        protected override void NotifyDragged(Vector2 delta)
        {
            if (this.SwipeController != null)
            {
                this.SwipeController.OnDrag(delta);
            }

            base.NotifyDragged(delta);
        }

        protected override void NotifyPressed(bool isPressed)
        {
            if (this.SwipeController != null)
            {
                this.SwipeController.OnPress(isPressed);
            }

            base.NotifyPressed(isPressed);
        }
    }
}
