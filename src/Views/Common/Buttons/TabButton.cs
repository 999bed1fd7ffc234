/*
 * Shows a tab button's selected or normal look by tweening its label color, the HSV of its icon
 * and background sprites, and its glow alpha. The normal values are captured once in Init, which
 * Awake or the first SetState call runs. IsSelected calls SetState only when its value changes,
 * and OnEnable reapplies the current state with no animation.
 */
using System.Collections.Generic;
using Assets.Views.Common.Animations.Tweens;

namespace Assets.Views.Common.Buttons
{
    using UnityEngine;

    [AddComponentMenu("Braredex/UI/Controls/Tab Button Script")]
    public class TabButton : MonoBehaviour
    {
        #region Properties

        public UILabel Label;
        public List<UISprite> BackgroundSprites;
        public UISprite IconSprite;
        public float AnimationDuration = 0.3f;

        /// <summary>
        /// Each channel is given on a 0 to 255 scale and divided by 255 into Unity's 0 to 1 range.
        /// </summary>
        public Color LabelSelectedColor = new Color(255.0f / 255.0f, 172.0f / 255.0f, 122.0f / 255.0f);
        public Vector3 IconSelectedHsv = new Vector3(0.0f, 1.2f, 1.2f);
        public Vector3 BackgroundSelectedHsv = new Vector3(0.0f, 1.2f, 1.2f);

        public UISprite GlowSprite;

        [System.NonSerialized]
        private bool _isInited;
        [System.NonSerialized]
        private bool _isSelected;

        [System.NonSerialized]
        private Color _labelNormalColor = Color.white;
        [System.NonSerialized]
        private Vector3 _iconNormalHsv = UIGeometry.HSVzero;
        /// <summary>
        /// Holds one entry per BackgroundSprites slot in the same order, so BackgroundSprites must
        /// not grow after Init.
        /// </summary>
        [System.NonSerialized]
        private List<Vector3> _backgroundNormalHsv = new List<Vector3>();
        #endregion

        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;

                    SetState(_isSelected);
                }
            }
        }

        #region Unity lifecycle

        protected virtual void Awake()
        {
            if (!_isInited)
            {
                Init();
            }
        }

        /// <summary>
        /// Applies the stored state instantly so the button shows it at once when it becomes active
        /// again.
        /// </summary>
        protected virtual void OnEnable()
        {
            if (_isInited)
            {
                SetState(IsSelected, true);
            }
        }

        #endregion

        private void Init()
        {
            // The glow starts hidden, set instantly to zero alpha.
            RunAlpha(GlowSprite, false, 0.0f, 0.0f, true);

            if (Label != null)
            {
                _labelNormalColor = Label.color;
            }
            if (IconSprite != null)
            {
                _iconNormalHsv = IconSprite.Hsv;
            }

            foreach (var backgroundSprite in BackgroundSprites)
            {
                // A null sprite still gets an entry so that indexes stay aligned with
                // BackgroundSprites.
                _backgroundNormalHsv.Add(backgroundSprite != null ? backgroundSprite.Hsv : UIGeometry.HSVzero);
            }

            _isInited = true;
        }

        private void SetState(bool state, bool instant = false)
        {
            // IsSelected can be set before Awake runs, so the normal values are captured here
            // first.
            if (!_isInited)
            {
                Init();
            }

            // With a disabled collider nothing is tweened, yet _isSelected has already changed, so
            // the look catches up only on a later SetState call, such as the one from OnEnable.
            if (GetComponent<Collider>() != null && GetComponent<Collider>().enabled == false) return;

            RunColor(Label, state, LabelSelectedColor, _labelNormalColor, instant);
            RunHsv(IconSprite, state, IconSelectedHsv, _iconNormalHsv, instant);
            for (var i = 0; i < BackgroundSprites.Count; i++)
            {
                RunHsv(BackgroundSprites[i], state, BackgroundSelectedHsv, _backgroundNormalHsv[i], instant);
            }
            RunAlpha(GlowSprite, state, 1.0f, 0.0f, instant);

        }

        #region Tweens

        private void RunHsv(UISprite sprite, bool state, Vector3 selected, Vector3 defaultValue, bool instant)
        {
            if (sprite != null)
            {
                var to = state ? selected : defaultValue;
                // Begin starts a tween toward the target over AnimationDuration. When instant is
                // set, the value jumps to the end and the tween is disabled so it stops animating.
                // RunColor and RunAlpha follow the same pattern.
                var tweenHsv = TweenHsv.Begin(sprite.gameObject, AnimationDuration, to);
                if (instant)
                {
                    tweenHsv.value = tweenHsv.to;
                    tweenHsv.enabled = false;
                }
            }
        }

        private void RunColor(UIWidget widget, bool state, Color selected, Color def, bool instant)
        {
            if (widget != null)
            {
                var to = state ? selected : def;
                var tween = TweenColor.Begin(widget.gameObject, AnimationDuration, to);
                if (instant)
                {
                    tween.value = tween.to;
                    tween.enabled = false;
                }
            }
        }

        private void RunAlpha(UIWidget widget, bool state, float selected, float def, bool instant)
        {
            if (widget != null)
            {
                var to = state ? selected : def;
                var tween = TweenAlpha.Begin(widget.gameObject, AnimationDuration, to);
                if (instant)
                {
                    tween.value = tween.to;
                    tween.enabled = false;
                }
            }
        }

        #endregion
    }
}
