/*
 * Tweens a widget's hue shift, saturation and brightness toward per-state targets as NGUI sends
 * hover, press, drag and selection messages to the button. Every handler funnels into SetState,
 * which folds Hover into Normal, ignores repeats of the current state, and starts a TweenHsv on
 * tweenTarget toward pressed or the default HSV. OnInit runs lazily from whichever entry point
 * comes first and captures the widget's HSV as both the default and the starting value. Channels
 * whose Update flag is off are pinned to the widget's current value, so the tween leaves them
 * unchanged.
 */
using Assets.Views.Common.Animations.Tweens;
using UnityEngine;

namespace Assets.Views.Common.Buttons
{
    [ExecuteInEditMode]
    [UnityEngine.AddComponentMenu("Braredex/Buttons/Button HSV Simple")]
    public class ButtonHsvSimple : UIWidgetContainer
    {
        public enum State
        {
            Normal,
            Hover, // Just like Normal
            Pressed,
            Disabled,
        }
        /// <summary>
        /// Targets are ordered (hue shift, saturation, brightness), matching the x, y and z order
        /// that SetState uses against UIWidget.
        /// </summary>
        public Vector3 hover = new Vector3(0f, 1.2f, 1.2f);
        public Vector3 pressed = new Vector3(0f, 1.5f, 1.5f);
        public float duration = 0.1f;
        public string DisabledButtonSprite;
        public GameObject tweenTarget;
        protected Vector3 mStartingHsv;
        protected Vector3 mDefaultHsv;
        protected bool mInitDone = false;
        protected UIWidget mWidget;
        protected State mState = State.Normal;
        public bool UpdateHueShift = false;
        public bool UpdateSaturation = true;
        public bool UpdateBrightness = true;
        protected UISprite _currentSprite;
        public bool pixelSnap;

        public State state
        {
            get
            {
                return mState;
            }
            set
            {
                SetState(value, false);
            }
        }

        /// <summary>
        /// The setter parks mState at Disabled so the following SetState sees a change and tweens
        /// to the new default. From Normal it re-tweens at once, but if the button is already
        /// Disabled the states match and nothing is tweened.
        /// </summary>
        public Vector3 defaultHsv
        {
            get
            {
                if (!mInitDone)
                {
                    OnInit();
                }

                return mDefaultHsv;
            }
            set
            {
                if (!mInitDone) OnInit();
                mDefaultHsv = value;
                var state = mState;
                mState = State.Disabled;
                SetState(state, false);
            }
        }

        public ButtonHsvSimple()
        {
        }

        /// <summary>
        /// Restores the HSV captured by OnInit. It goes through the defaultHsv setter so the
        /// visible colour follows.
        /// </summary>
        public void ResetDefaultColor()
        {
            defaultHsv = mStartingHsv;
        }

        void Awake()
        {
            if (!mInitDone)
            {
                OnInit();
            }
        }

        void Start()
        {
            SetState(State.Normal,true);
        }

        /// <summary>
        /// Set the button's state.
        /// </summary>
        public virtual void SetState(State newState, bool instant)
        {
            if (!mInitDone)
            {
                OnInit();
            }
            if (newState == State.Hover)
            {
                newState = State.Normal;
            }
            if (mState != newState)
            {
                mState = newState;

                // Pinning writes the widget's live value into all three targets. With
                // UpdateHueShift off and a HueShift of 0.3, pressed.x and hover.x both become 0.3,
                // so the tween keeps the hue where it is. These overwrites persist in the public
                // fields.
                if(!UpdateHueShift && mWidget)
                {
                    mDefaultHsv.x = pressed.x = hover.x = mWidget.HueShift;
                }
                if (!UpdateSaturation && mWidget)
                {
                    mDefaultHsv.y = pressed.y = hover.y = mWidget.Saturation;
                }
                if (!UpdateBrightness && mWidget)
                {
                    mDefaultHsv.z = pressed.z = hover.z = mWidget.Brightness;
                }

                TweenHsv tooltipTween;
                switch (mState)
                {
                    case State.Hover:
                        tooltipTween = TweenHsv.Begin(tweenTarget, duration, hover);
                        break;
                    case State.Pressed:
                        tooltipTween = TweenHsv.Begin(tweenTarget, duration, pressed);
                        break;
                    default:
                        tooltipTween = TweenHsv.Begin(tweenTarget, duration,mDefaultHsv);
                        break;
                }

                // Instant mode jumps the tween to its end value and disables it, so no further
                // frames animate.
                if (instant && tooltipTween != null)
                {
                    tooltipTween.value = tooltipTween.to;
                    tooltipTween.enabled = false;
                }
            }
        }

        /// <summary>
        /// Throws when tweenTarget, which defaults to this object, lacks a UIWidget. mInitDone is
        /// set before that check, so later calls do not retry.
        /// </summary>
        public virtual void OnInit()
        {
            mInitDone = true;
            if (tweenTarget == null) tweenTarget = gameObject;
            mWidget = tweenTarget.GetComponent<UIWidget>();
            if (mWidget != null)
            {
                {
                    mDefaultHsv = mWidget.Hsv;
                    mStartingHsv = mDefaultHsv;
                }
            }
            else
            {
                throw new System.NullReferenceException("Button must containe UIWidget");
            }
        }

        /// <summary>
        /// Acts only after initialization. With a controller, the selected object counts as
        /// hovered; with a mouse, the hovered object does; any other scheme returns the button to
        /// Normal.
        /// </summary>
        protected virtual void OnEnable()
        {
            if (mInitDone)
            {
                if (UICamera.currentScheme == UICamera.ControlScheme.Controller)
                {
                    OnHover(UICamera.selectedObject == gameObject);
                    return;
                }

                if (UICamera.currentScheme == UICamera.ControlScheme.Mouse)
                {
                    OnHover(UICamera.hoveredObject == gameObject);
                    return;
                }
                SetState(State.Normal, false);
            }
        }

        protected virtual void OnHover(bool isOver)
        {
            if (!mInitDone)
            {
                OnInit();
            }
            if (tweenTarget != null)
            {
                SetState(isOver ? State.Hover : State.Normal, false);
            }
        }

        /// <summary>
        /// Ignored when there is no current touch. On release over this object, a controller, or a
        /// mouse still hovering it, goes to Hover; any other release returns to Normal.
        /// </summary>
        protected virtual void OnPress(bool isPressed)
        {
            if (UICamera.currentTouch == null)
                return;
            if (!mInitDone)
            {
                OnInit();
            }
            if (tweenTarget != null)
            {
                if (isPressed)
                {
                    SetState(State.Pressed, false);
                }
                else if (UICamera.currentTouch.current == gameObject)
                {
                    if (UICamera.currentScheme == UICamera.ControlScheme.Controller)
                    {
                        SetState(State.Hover, false);
                        return;
                    }

                    if (UICamera.currentScheme == UICamera.ControlScheme.Mouse &&
                        UICamera.hoveredObject == gameObject)
                    {
                        SetState(State.Hover, false);
                        return;
                    }

                    SetState(State.Normal, false);
                }
                else
                {
                    SetState(State.Normal, false);
                }
            }
        }

        /// <summary>
        /// Drag messages react only when this object started the press, so dragging back over the
        /// button restores Pressed and dragging off restores Normal.
        /// </summary>
        protected virtual void OnDragOver()
        {
            if (UICamera.currentTouch.pressed != gameObject) 
                return;
            if (!mInitDone)
            {
                OnInit();
            }
            if (tweenTarget != null)
            {
                SetState(State.Pressed, false);
            }
        }

        protected virtual void OnDragOut()
        {
            if (UICamera.currentTouch.pressed != gameObject) return;

            if (!mInitDone)
            {
                OnInit();
            }

            if (tweenTarget != null)
            {
                SetState(State.Normal, false);
            }
        }

        /// <summary>
        /// Deselection always clears the hover look, but selection shows it only under the
        /// controller scheme.
        /// </summary>
        protected virtual void OnSelect(bool isSelected)
        {
            if (!isSelected || UICamera.currentScheme == UICamera.ControlScheme.Controller)
            {
                if (tweenTarget != null)
                {
                    OnHover(isSelected);
                }
            }
        }
    }
}
