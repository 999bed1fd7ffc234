/*
 * Extends PressHandler with drag forwarding and exposes its members through IDragHandler, using
 * explicit implementations that pass straight to the inherited ones. Each drag first cancels the
 * pending long press in the base class. It then either raises Draged for item dragging or forwards
 * the delta to an assigned DragCamera and UIDragScrollView. Presses are forwarded to those two
 * targets as well, while the component is enabled and its object is active.
 */
using System;
using System.Collections.Generic;
using Assets.Views.Base.Common.Buttons;
using UnityEngine;

namespace Assets.Views.Common.Buttons
{
    public class DragHandler: PressHandler, IDragHandler
    {
        public Cameras.DragCamera DragCamera;
        public UIDragScrollView DragScrollView;
        public bool EnableItemDrag;
        /// <summary>
        /// When item drag is on, the camera and scroll view still receive the delta only if this is
        /// set.
        /// </summary>
        public bool MoveDragCameraAlways;

        List<EventDelegate> IDragHandler.OnClicked
        {
            get { return OnClicked; }
        }

        AudioClip IDragHandler.ClickSound
        {
            get { return ClickSound; }
            set { ClickSound = value; }
        }

        AudioClip IDragHandler.LongPressSound
        {
            get { return LongPressSound; }
            set { LongPressSound = value; }
        }

        bool IDragHandler.ClickEnabled
        {
            get { return ClickEnabled; }
            set { ClickEnabled = value; }
        }

        bool IDragHandler.LongPressEnabled
        {
            get { return LongPressEnabled; }
            set { LongPressEnabled = value; }
        }

        event Action IDragHandler.LongPressed
        {
            add { LongPressed += value; }
            remove { LongPressed -= value; }
        }

        event Action IDragHandler.Pressed
        {
            add { Pressed += value; }
            remove { Pressed -= value; }
        }

        event Action IDragHandler.Released
        {
            add { Released += value; }
            remove { Released -= value; }
        }

        public event Action<Vector2> Draged;

        public bool DragEnabled { get { return EnableItemDrag; } set { EnableItemDrag = value; } }

        protected override void OnDrag(Vector2 delta)
        {
            base.OnDrag(delta);
            // With item drag on, Draged receives the delta, and a missing listener only logs. The
            // early return then keeps the camera and scroll view still unless MoveDragCameraAlways
            // is set.
            if (EnableItemDrag)
            {
                if (Draged != null)
                {
                    Draged(delta);
                }
                else
                {
                    Debug.Log("Item drag was enabled, but no event listeners...", gameObject);
                }

                if (!MoveDragCameraAlways) return;
            }
            if (enabled && NGUITools.GetActive(gameObject))
            {
                NotifyDragged(delta);
            }
        }

        protected override void OnPress(bool isPressed)
        {
            // The base runs first so that Pressed or Released and the long-press timing happen
            // before the camera or scroll view learn of the press.
            base.OnPress(isPressed);
            if (enabled && NGUITools.GetActive(gameObject))
            {
                NotifyPressed(isPressed);
            }
        }

        protected virtual void NotifyPressed(bool isPressed)
        {
            if(DragCamera != null)
            {
                DragCamera.Press(isPressed);
            }
            if (DragScrollView != null)
            {
                DragScrollView.OnPress(isPressed);
            }
        }

        protected virtual void NotifyDragged(Vector2 delta)
        {
            if (DragCamera != null)
            {
                DragCamera.Drag(delta);
            }
            if (DragScrollView != null)
            {
                DragScrollView.OnDrag(delta);
            }
        }

        
    }
}
