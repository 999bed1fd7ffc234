/*
 * Tints a widget through HSV tweens to show button states, and can swap its sprite per state.
 * Input callbacks (hover, press, drag, select) and enable or disable map to a State, and SetState
 * starts a TweenHsv on tweenTarget toward that state's vector, or snaps to it at once. Setup is
 * lazy: whichever member runs first calls OnInit, which records the widget's starting Hsv and
 * sprite name, so those values reflect the widget as first seen. The button counts as enabled only
 * while the component and a 3D or 2D collider are enabled.
 */
using Assets.Views.Common.Animations.Tweens;
using UnityEngine;

namespace Assets.Views.Common.Buttons
{
    [ExecuteInEditMode]
    [AddComponentMenu("Braredex/Buttons/Button HSV")]
    public class ButtonHsv : UIWidgetContainer
    {
        public enum State
        {
            Normal,
            Hover,
            Pressed,
            Disabled,
        }

        /// <summary>
        /// When left empty, OnInit uses this object itself; the target must carry a UIWidget.
        /// </summary>
        public GameObject tweenTarget;
        public Vector3 hover = new Vector3(0f, 1.2f, 1.2f);
        public Vector3 pressed = new Vector3(0f, 1.5f, 1.5f);
        public Vector3 disabledHsv = new Vector3(0f, 0f, 1f);
        public float duration = 0.1f;
        public bool UpdateHueShift = true;

        /// <summary>
        /// The widget's Hsv as first read, which ResetDefaultColor restores.
        /// </summary>
        protected Vector3 mStartingHsv;
        /// <summary>
        /// Target vector for the Normal state; setting it through defaultHsv also starts a new
        /// tween.
        /// </summary>
        protected Vector3 mDefaultHsv;
        protected bool mInitDone = false;
        protected UIWidget mWidget;
        protected State mState = State.Normal;

        public static UIButton current;

        public string hoverSprite;
        public string pressedSprite;
        public string disabledSprite;
        public bool pixelSnap;

        [System.NonSerialized]
        private string mNormalSprite;
        [System.NonSerialized] 
        private UISprite mSprite;

        public State state { get { return mState; } set { SetState(value, false); } }

        public Vector3 defaultHsv
        {
            get
            {
                if (!mInitDone)
                    OnInit();
                return mDefaultHsv;
            }
            set
            {
                if (!mInitDone)
                    OnInit();
                mDefaultHsv = value;
                // The state is set to Disabled for a moment so that, from any other state,
                // SetState sees a change and tweens again. From Normal this tweens to the new
                // default, while a Disabled button keeps its tint.
                var state = mState;
                mState = State.Disabled;
                SetState(state, false);
            }
        }

        public virtual bool isEnabled
        {
            get
            {
                // Enabled needs both this component and an enabled Collider or Collider2D; with
                // neither collider the button reads as disabled.
                if (!enabled)
                    return false;
                var col = GetComponent<Collider>();
                if ((col != null && col.enabled))
                    return true;

                var col2D = GetComponent<Collider2D>();
                return (col2D != null && col2D.enabled);
            }
            set
            {
                // Only the first collider found is toggled, 3D before 2D, and the state is updated
                // with it; with no collider the component itself is toggled, and OnEnable or
                // OnDisable set the state.
                if (isEnabled != value)
                {
                    var col = GetComponent<Collider>();
                    if (col != null)
                    {
                        col.enabled = value;
                        SetState(value ? State.Normal : State.Disabled, false);
                        return;
                    }

                    var col2D = GetComponent<Collider2D>();
                    if (col2D != null)
                    {
                        col2D.enabled = value;
                        SetState(value ? State.Normal : State.Disabled, false);
                        return;
                    }
                    enabled = value;
                }
            }
        }

        public void ResetDefaultColor()
        {
            defaultHsv = mStartingHsv;
        }

        private void Awake()
        {

            if (!mInitDone)
                OnInit();
        }

        private void Start()
        {
            // A button that is disabled at start jumps straight to the disabled tint rather than
            // fading.
            if (!isEnabled)
                SetState(State.Disabled, true);
        }

        public virtual void SetState(State state, bool instant)
        {
            if (!mInitDone)
            {
                mInitDone = true;
                OnInit();
            }

            // Figure out the target color
            if (state == State.Hover)
                state = State.Normal;

            // Hover has already become Normal above, so a hover uses the normal tint and sprite.
            // The tween restarts only when the state actually changes, but the sprite below is
            // applied again on every call.
            if (mState != state)
            {
                mState = state;

                // With hue updates off, the widget's current hue shift is copied into the hue of
                // every target vector, so tweens change saturation and value but keep the hue.
                if (!UpdateHueShift && mWidget)
                {
                    mDefaultHsv.x = disabledHsv.x = pressed.x = hover.x = mWidget.HueShift;
                }

                TweenHsv tweener;
                switch (mState)
                {
                    case State.Hover:
                        tweener = TweenHsv.Begin(tweenTarget, duration, hover);
                        break;
                    case State.Pressed:
                        tweener = TweenHsv.Begin(tweenTarget, duration, pressed);
                        break;
                    case State.Disabled:
                        tweener = TweenHsv.Begin(tweenTarget, duration, disabledHsv);
                        break;
                    default:
                        tweener = TweenHsv.Begin(tweenTarget, duration, mDefaultHsv);
                        break;
                }

                // Instant mode puts the tween at its end value and disables it, which skips the
                // fade.
                if (instant && tweener != null)
                {
                    tweener.value = tweener.to;
                    tweener.enabled = false;
                }
            }

            switch (state)
            {
                case State.Normal:
                    SetSprite(mNormalSprite);
                    break;
                case State.Hover:
                    SetSprite(hoverSprite);
                    break;
                case State.Pressed:
                    SetSprite(pressedSprite);
                    break;
                case State.Disabled:
                    SetSprite(disabledSprite);
                    break;
            }
        }

        public string normalSprite
        {
            get
            {
                if (!mInitDone)
                    OnInit();
                return mNormalSprite;
            }
            set
            {
                // If the sprite currently shows the old normal sprite, the new one appears at once
                // and the sprite is marked dirty; otherwise the name is stored and applied only
                // while the state is Normal.
                if (mSprite != null && !string.IsNullOrEmpty(mNormalSprite) && mNormalSprite == mSprite.spriteName)
                {
                    mNormalSprite = value;
                    SetSprite(value);
                    NGUITools.SetDirty(mSprite);
                }
                else
                {
                    mNormalSprite = value;
                    if (mState == State.Normal)
                        SetSprite(value);
                }
            }
        }

        protected virtual void OnInit()
        {
            mInitDone = true;

            if (tweenTarget == null)
                tweenTarget = gameObject;

            // Throws when the target has no UIWidget, since the starting tint is read from the
            // widget's Hsv.
            mWidget = tweenTarget.GetComponent<UIWidget>();
            if (mWidget != null)
            {
                mDefaultHsv = mWidget.Hsv;
                mStartingHsv = mDefaultHsv;
            }
            else
                throw new System.NullReferenceException("Button must containe UIWidget");
            // Sprite swapping works only when the widget is a UISprite; otherwise mSprite stays
            // null and SetSprite does nothing.
            mSprite = mWidget as UISprite;
            if (mSprite != null)
                mNormalSprite = mSprite.spriteName;
        }

        protected virtual void OnEnable()
        {
            if (isEnabled)
            {
                // Before setup nothing happens here. After it, a controller scheme uses the
                // selected object and a mouse scheme the hovered object to choose Hover or Normal,
                // and other schemes fall back to Normal.
                if (mInitDone)
                {
                    if (UICamera.currentScheme == UICamera.ControlScheme.Controller)
                        OnHover(UICamera.selectedObject == gameObject);
                    else if (UICamera.currentScheme == UICamera.ControlScheme.Mouse)
                        OnHover(UICamera.hoveredObject == gameObject);
                    else
                        SetState(State.Normal, false);
                }
            }
            else
                SetState(State.Disabled, true);
        }

        protected virtual void OnDisable()
        {
            if (mInitDone && tweenTarget != null)
            {
                // Besides snapping to Normal, any TweenHsv left on the target is forced to the
                // default and stopped, so enabling the button again does not resume a
                // half-finished fade.
                SetState(State.Normal, true);

                var tc = tweenTarget.GetComponent<TweenHsv>();

                if (tc != null)
                {
                    tc.value = mDefaultHsv;
                    tc.enabled = false;
                }
            }
        }

        protected virtual void OnHover(bool isOver)
        {
            if (isEnabled)
            {
                if (!mInitDone)
                    OnInit();
                if (tweenTarget != null)
                    SetState(isOver ? State.Hover : State.Normal, false);
            }
        }

        protected virtual void OnPress(bool isPressed)
        {
            if (isEnabled && UICamera.currentTouch != null)
            {
                if (!mInitDone)
                    OnInit();
                if (tweenTarget != null)
                {
                    // On release over this same object, Hover is used for a controller, or for a
                    // mouse still hovering it; a release anywhere else returns to Normal.
                    if (isPressed)
                    {
                        SetState(State.Pressed, false);
                    }
                    else if (UICamera.currentTouch.current == gameObject)
                    {
                        if (UICamera.currentScheme == UICamera.ControlScheme.Controller)
                            SetState(State.Hover, false);
                        else if (UICamera.currentScheme == UICamera.ControlScheme.Mouse && UICamera.hoveredObject == gameObject)
                            SetState(State.Hover, false);
                        else
                            SetState(State.Normal, false);
                    }
                    else
                        SetState(State.Normal, false);
                }
            }
        }

        protected virtual void OnDragOver()
        {
            if (isEnabled)
            {
                // Drag changes matter only while this object is the one being pressed, so dragging
                // over it from elsewhere does not tint it.
                if (UICamera.currentTouch.pressed == gameObject)
                {
                    if (!mInitDone)
                        OnInit();
                    if (tweenTarget != null)
                        SetState(State.Pressed, false);
                }
            }
        }

        protected virtual void OnDragOut()
        {
            if (isEnabled)
            {
                if (UICamera.currentTouch.pressed == gameObject)
                {
                    if (!mInitDone)
                        OnInit();
                    if (tweenTarget != null)
                        SetState(State.Normal, false);
                }
            }
        }

        protected virtual void OnSelect(bool isSelected)
        {
            if (isEnabled)
            {
                // Deselection always drops the hover look; selection shows it only under the
                // controller scheme.
                if (!isSelected || UICamera.currentScheme == UICamera.ControlScheme.Controller)
                {
                    if (tweenTarget != null)
                        OnHover(isSelected);
                }
            }
        }

        protected void SetSprite(string sp)
        {
            // Empty names and the name already shown are ignored; with pixelSnap the sprite is
            // made pixel-perfect after a change.
            if (mSprite != null && !string.IsNullOrEmpty(sp) && mSprite.spriteName != sp)
            {
                mSprite.spriteName = sp;
                if (pixelSnap) mSprite.MakePixelPerfect();
            }
        }
    }
}
