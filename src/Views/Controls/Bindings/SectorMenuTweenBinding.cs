/*
 * Slides this object sideways with TweenPosition according to a bound direction index. It moves to
 * a fixed offset right, a fixed offset left, or back to the position captured at bind time. While
 * bound, re-enabling snaps it back to that captured position.
 */
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.Views.Common.Binding.Core;
using UnityEngine;

namespace Assets.Views.Controls.Bindings
{
    public class SectorMenuTweenBinding : NguiBinding
    {
        #region constants

        /// <summary>
        /// The left and right targets sit at x = -220 and x = 220 local units; y and z are kept
        /// from the initial position.
        /// </summary>
        private const int HorizontalShift = 220;
        private const float Duration = 0.4f;

        #endregion

        #region fields

        public TweenPosition Tween;
        protected Property<int> TweenDirectionIndex;

        private Vector3 _initPosition;
        private Vector3 _leftPosition;
        private Vector3 _rightPosition;
        private bool _initPosSet;

        #endregion

        #region protected methods

        protected override void OnEnabled()
        {
            if (_initPosSet)
            {
                // A zero-length tween jumps straight to the captured position.
                TweenPosition.Begin(gameObject, 0.0f, _initPosition);
            }
        }
		
        protected override void Bind()
        {
            // Captured from Tween.value on every Bind. The left and right copies get their x
            // overwritten in OnChange.
            _initPosition = Tween.value;
            _leftPosition = _initPosition;
            _rightPosition = _initPosition;
            _initPosSet = true;

            TweenDirectionIndex = FindProperty<int>(Path);
            if (TweenDirectionIndex != null)
                TweenDirectionIndex.OnChange += OnChange;
        }

        protected override void Unbind()
        {
            _initPosSet = false;
            Unsubscribe(ref TweenDirectionIndex);
        }

        protected override void OnChange()
        {
            // Value 0 and inactive objects are ignored. Other values that match none of the three
            // directions fall through the switch with no tween.
            if (!gameObject.activeSelf || TweenDirectionIndex.Read() == 0)
                return;


            if (TweenDirectionIndex == null) return;

            _leftPosition.x = -HorizontalShift;
            _rightPosition.x = HorizontalShift;

            switch ((TweenDirection)TweenDirectionIndex.Value)
            {
                case TweenDirection.TweenLeftToRight:
                    TweenPosition.Begin(gameObject, Duration, _rightPosition);
                    break;
                case TweenDirection.TweenRightToCenter:
                    TweenPosition.Begin(gameObject, Duration, _initPosition);
                    break;
                case TweenDirection.TweenRightToLeft:
                    TweenPosition.Begin(gameObject, Duration, _leftPosition);
                    break;
            }

            base.OnChange();
        }

        #endregion
    }
}
