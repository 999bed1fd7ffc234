/*
 * Turns NGUI press, click and drag messages on a widget into Pressed, Released and LongPressed
 * events and a list of click delegates. Pressing down starts a coroutine that adds each frame's
 * delta time to _pressedTime and raises LongPressed once the total reaches LongPressDelay. A drag
 * clears the timer, and release stops the coroutine. A long press sets _longPressedOccured, which
 * stays set until the next press and swallows the following click. With LongPressDisabled set,
 * presses and clicks pass straight through and no timing runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Views.Base.Common.Buttons
{
    [RequireComponent(typeof(UIWidget))]
    public class PressHandler : MonoBehaviour
    {
        public float LongPressDelay = 1f;
        public bool LongPressDisabled;
        public UIWidget Widget;

        readonly List<EventDelegate> _onClicked = new List<EventDelegate>();
        /// <summary>
        /// Null means no long press is being timed: before any press, after a drag, after the long
        /// press fired, or after release.
        /// </summary>
        private float? _pressedTime;
        private bool _longPressedOccured;
        private Coroutine _longPressCheck;

        public event Action LongPressed;
        public event Action Pressed;
        public event Action Released;

        public List<EventDelegate> OnClicked
        {
            get { return _onClicked; }
        }

        public AudioClip ClickSound
        {
            get { return null; }
            set {  }
        }

        public AudioClip LongPressSound { get; set; }

        /// <summary>
        /// Turning this off also disables Widget when it is assigned. RaiseOnClick checks this
        /// flag, so SimulateClick is ignored too while it is off.
        /// </summary>
        public bool ClickEnabled
        {
            get { return enabled; }
            set
            {
                enabled = value;
                if(Widget)
                {
                    Widget.enabled = value;
                }
            }
        }

        public bool LongPressEnabled
        {
            get { return !LongPressDisabled; }
            set { LongPressDisabled = !value; }
        }
       
        protected IEnumerator LongPressCheckCoroutine()
        {
            if (LongPressDisabled)
            {
                _longPressCheck = null;
                yield break;
            }
            // The check runs before the frame time is added, so with LongPressDelay 1 at 60 frames
            // per second the event fires on about the 61st frame. While _pressedTime is null, such
            // as after a drag, the loop idles until release stops it.
            while (true)
            {
                if (_pressedTime.HasValue)
                {
                    if (_pressedTime >= LongPressDelay)
                    {
                        _longPressedOccured = true;
                        _pressedTime = null;
                        RaiseOnLongPress();
                        _longPressCheck = null;
                        yield break;
                    }
                    _pressedTime += Time.deltaTime;
                }
                yield return null;
            }
        }

        protected virtual void OnDrag(Vector2 delta)
        {
            if (LongPressDisabled)
            {
                return;
            }
            CancelLongPress();
        }

        protected void OnClick()
        {
            // A click that arrives while the timer still runs, or after a long press was raised,
            // is dropped, so one gesture does not yield both a long press and a click.
            if (!LongPressDisabled && (_pressedTime.HasValue || _longPressedOccured))
            {
                return;
            }
            RaiseOnClick();
        }

        protected virtual void OnPress(bool isDown)
        {
            if (isDown)
            {
                RaiseOnPress();
                if (!LongPressDisabled)
                {
                    _longPressedOccured = false;
                    _pressedTime = 0;
                    _longPressCheck = StartCoroutine(LongPressCheckCoroutine());
                }
            }
            else
            {
                RaiseOnRelease();
                if (!LongPressDisabled)
                {
                    // Covers a release that lands on or after the delay before the coroutine has
                    // seen it, so the long press is still raised.
                    if (_pressedTime.HasValue)
                    {
                        var time = _pressedTime.Value;
                        _pressedTime = null;
                        if (time >= LongPressDelay)
                        {
                            _longPressedOccured = true;
                            RaiseOnLongPress();
                        }
                    }
                    if (_longPressCheck != null)
                    {
                        StopCoroutine(_longPressCheck);
                        _longPressCheck = null;
                    }
                }
            }
        }

        protected void CancelLongPress()
        {
            _pressedTime = null;
        }

        public void SimulateClick()
        {
            RaiseOnClick();
        }

        void RaiseOnClick()
        {
            if (ClickEnabled && EventDelegate.IsValid(_onClicked))
            {
                EventDelegate.Execute(_onClicked);
            }
        }

        void RaiseOnLongPress()
        {
            if (!LongPressDisabled && LongPressed != null)
            {
                LongPressed();
            }
        }

        void RaiseOnPress()
        {
            if (Pressed != null)
            {
                Pressed();
            }
        }

        void RaiseOnRelease()
        {
            if (Released != null)
            {
                Released();
            }
        }
    }
}
