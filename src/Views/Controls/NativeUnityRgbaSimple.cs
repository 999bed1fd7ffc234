using UnityEngine;

namespace Assets.Views.Controls
{
	/// <summary>
	/// Script that "highlights" its target object with a new color on hover, press, etc
	/// </summary>
	[ExecuteInEditMode]
	[AddComponentMenu("Braredex/Buttons/Native Unity RGBA Simple")]
    public class NativeUnityRgbaSimple : MonoBehaviour
    {
        /// <summary>
        /// Disabled is also used internally as a placeholder state so that the defaultRgba setter
        /// can force a repaint.
        /// </summary>
        public enum State
        {
            Normal,
            Hover,
            Pressed,
            Disabled,
        }

        public GameObject tweenTarget;
        /// <summary>
        /// Only channels whose Update flag is set keep these values. The others are overwritten
        /// from the material on every state change.
        /// </summary>
        public Vector4 hover = new Vector4(1f, 1f, 1f, 0f);
        public Vector4 pressed = new Vector4(1f, 1f, 1f, 0.3f);
        public bool UpdateR;
        public bool UpdateG;
        public bool UpdateB;
        /// <summary>
        /// By default only alpha is tinted. With every flag false, no visible change ever happens.
        /// </summary>
        public bool UpdateA = true;
        public string ColorPropertyName = "_TintColor";

        protected Vector4 mStartingRgba;
        protected Vector4 mDefaultRgba;
        /// <summary>
        /// Set only when a renderer with a shared material that has ColorPropertyName is found.
        /// Until then every entry point retries OnInit.
        /// </summary>
        protected bool mInitDone = false;
        protected State mState = State.Normal;

        /// <summary>
        /// Current button state.
        /// </summary>
        public State state { get { return mState; } set { SetState(value, false); } }

        /// <summary>
        /// Default button color -- the color used when the button is not being hovered, pressed, or disabled.
        /// </summary>
        public Vector4 defaultRgba
        {
            get
            {
                // Reading before Awake still initialises, so the value comes from the material.
                if (!mInitDone) OnInit();
                return mDefaultRgba;
            }
            set
            {
                if (!mInitDone) OnInit();
				mDefaultRgba = value;
				State oldState = mState;
				// SetState ignores a state equal to the current one. Switching to Disabled first
				// makes it reapply the colour for the old state.
				mState = State.Disabled;
				SetState(oldState, false);
			}
		}


		/// <summary>
		/// Account for situations where the color we see the material being
		/// in is a completely different color than the shader property(s).  I
		/// feel like this happens on accident and I'm mostly just polishing my
		/// own mistakes but I'm sure there's a use for this somewhere out
		/// there.
		/// </summary>
		public void ResetDefaultColor()
		{
			// Goes through the setter so the restored colour is applied at once.
			defaultRgba = mStartingRgba;
		}


        void Awake() { if (!mInitDone) OnInit(); }
		void Start ()
		{
			SetState(State.Normal, true);
		}


        public virtual void SetState(State newState, bool instant)
        {
            if (!mInitDone) OnInit();
            // Repeating the current state does nothing, so the material is touched only on a real
            // change.
            if (mState != newState)
            {   
                mState = newState;
                
				//if this renderer doesn't have the shader property we're looking
				//for, then abort.
                Vector4 colorInstance = new Vector4(-1f, -1f, -1f, -1f);
                // Reading renderer.material gives this renderer its own material copy, so the tint
                // does not reach other renderers sharing the material.
                if(tweenTarget.GetComponent<Renderer>().material.HasProperty(ColorPropertyName)){
                    colorInstance = tweenTarget.GetComponent<Renderer>().material.GetVector(ColorPropertyName);
                }
                // The -1 sentinel remains only when the property is missing. mState has already
                // changed by then.
                if(colorInstance.x < 0){
                    return;
                }
				
				//we're changing only certain color-values based on "Update[rgba]"
				//and then assigning color from one of three rgba's below.  So if
				//you use all Update[rgba] as false, nothing will ever happen.
                if (!UpdateR)
                {
                    // Untracked channels are copied from the live material into all three colours,
                    // so SetColor leaves them as they are.
                    mDefaultRgba.x = pressed.x = hover.x = colorInstance.x;
                }
                if (!UpdateG)
                {
                    mDefaultRgba.y = pressed.y = hover.y = colorInstance.y;
                }
                if (!UpdateB)
                {
                    mDefaultRgba.z = pressed.z = hover.z = colorInstance.z;
                }
                if (!UpdateA)
                {
                    mDefaultRgba.w = pressed.w = hover.w = colorInstance.w;
                }

                // Normal and Disabled both paint the default colour.
                switch (mState)
                {
                    case State.Hover: tweenTarget.GetComponent<Renderer>().material.SetColor(ColorPropertyName, hover); break;
                    case State.Pressed: tweenTarget.GetComponent<Renderer>().material.SetColor(ColorPropertyName, pressed); break;
                    default: tweenTarget.GetComponent<Renderer>().material.SetColor(ColorPropertyName, mDefaultRgba); break;
                }
            }
        }


        /// <summary>
        /// Falls back to this GameObject as the target. It reads sharedMaterial so that
        /// initialising does not create a material copy.
        /// </summary>
        public virtual void OnInit()
        {
            if (tweenTarget == null) tweenTarget = gameObject;
            Renderer tweenRenderer = tweenTarget.GetComponent<Renderer>();
            
            if (tweenRenderer && 
                tweenRenderer.sharedMaterial && 
                tweenRenderer.sharedMaterial.HasProperty(ColorPropertyName)) 
            {
                mInitDone = true;
                mDefaultRgba = tweenRenderer.sharedMaterial.GetColor(ColorPropertyName);
                mStartingRgba = mDefaultRgba;
            }
        }


        /// <summary>
        /// Resyncs with NGUI's currently hovered or selected object on re-enable. Any other control
        /// scheme resets to Normal.
        /// </summary>
        protected virtual void OnEnable()
        {
            if (mInitDone)
            {
                if (UICamera.currentScheme == UICamera.ControlScheme.Controller)
                    OnHover(UICamera.selectedObject == gameObject);
                else if (UICamera.currentScheme == UICamera.ControlScheme.Mouse)
                    OnHover(UICamera.hoveredObject == gameObject);
                else SetState(State.Normal, false);
            }
        }


        protected virtual void OnHover(bool isOver)
        {
            if (!mInitDone) OnInit();
            if (tweenTarget != null)
            {
                SetState(isOver ? State.Hover : State.Normal, false);
            }
        }


        protected virtual void OnPress(bool isPressed)
        {
            // Without a current touch the release target can't be checked, so the event is
            // ignored.
            if (UICamera.currentTouch == null) return;
            if (!mInitDone) OnInit();
            if (tweenTarget != null)
            {
                if (isPressed)
                {
                    SetState(State.Pressed, false);
                }
                else if (UICamera.currentTouch.current == gameObject)
                {
                    // Support Space or Enter key being used to simulate a "press"
                    if (UICamera.currentScheme == UICamera.ControlScheme.Controller)
                        SetState(State.Hover, false);
                    else if (UICamera.currentScheme == UICamera.ControlScheme.Mouse && UICamera.hoveredObject == gameObject)
                        SetState(State.Hover, false);
                    else SetState(State.Normal, false);
                }
                else SetState(State.Normal, false);
            }
        }


        protected virtual void OnDragOver()
        {
            // Only the object the press started on goes back to Pressed when the pointer re-enters
            // it.
            if (UICamera.currentTouch.pressed == gameObject)
            {
                if (!mInitDone) OnInit();
                if (tweenTarget != null)
                {
                    SetState(State.Pressed, false);
                }
            }
        }


        protected virtual void OnDragOut()
        {
            if (UICamera.currentTouch.pressed != gameObject) return;
            if (!mInitDone) OnInit();
            if (tweenTarget != null)
            {
                SetState(State.Normal, false);
            }
        }


        protected virtual void OnSelect(bool isSelected)
        {
            // Deselection always clears the hover look. Selection shows it only under the
            // controller scheme.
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
