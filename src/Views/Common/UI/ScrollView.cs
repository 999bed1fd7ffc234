/*
 * Extends NGUI's UIScrollView with an optional widget that replaces the content bounds, a deferred
 * position reset, and tracking of drags that pull content past its constraints. When reset-on-load
 * is on, Awake registers with InstantiateInitController. InstantiateInit then flags a reset that
 * LateUpdate performs once, after the base update. Each reset first validates every child
 * BaseLayout so the base class measures laid-out content.
 */
using Assets.Views.Common.Layouts;
using Assets.Views.Common.Utils;
using UnityEngine;

namespace Assets.Views.Common.UI
{
    [AddComponentMenu("Braredex/Scroll View Extended")]
    public class ScrollView : UIScrollView, IInstantiateInitable
    {
        public UIWidget Bounds;
        private bool _isNeedLateReset;

        private bool _draggingWhileConstraint = false;

        public event System.Action<Vector3> OnRelativeMove;

        public bool NeedResetOnLoad = true;

        public bool IsRunningByMomentum
        {
            // Momentum counts only after release and above a tiny threshold.
            get { return !mPressed && mMomentum.magnitude > 0.0001f; }
        }

        public bool IsConstraintDrag
        {
            get
            {
                // This is true while pressed if the panel would have to move content more than one
                // unit to bring the bounds back inside.
                return mPressed &&
                       mPanel.CalculateConstrainOffset(bounds.min, bounds.max).magnitude > 1f;
            }
        }

        public override Bounds bounds
        {
            get
            {
                // The replacement bounds are centred on the local origin and sized from the
                // widget, ignoring the widget's position.
                return Bounds == null
                    ? base.bounds
                    : new Bounds(new Vector3(0, 0), new Vector3(Bounds.width * 1f, Bounds.height * 1f));
            }
        }

        public bool OnMomentumAfterConstraintDrag { get; protected set; }

        protected override void OnDisable()
        {
            // This is cleared so a re-enabled view starts without stale momentum state.
            OnMomentumAfterConstraintDrag = false;

            DisableSpring();
            base.OnDisable();
        }

        protected override void Awake()
        {
            base.Awake();

            if (NeedResetOnLoad)
            {
                InstantiateInitController.AddToInit(this);
            }
        }

        protected override void LateUpdate()
        {
            base.LateUpdate();

            if (_isNeedLateReset)
            {
                ResetPosition();
                _isNeedLateReset = false;
            }
        }

        public bool CheckContentFit()
        {
            return RestrictWithinBounds(dragEffect == DragEffect.None, canMoveHorizontally, canMoveVertically);
        }


        public override void Drag()
        {
            base.Drag();
            // The flag is rewritten on every drag step, so only the last step's state counts at
            // release.
            _draggingWhileConstraint = IsConstraintDrag;
        }

        public override void Press(bool pressed)
        {
            base.Press(pressed);

            // On release, this is true only if the view keeps moving by momentum and the last drag
            // step was overstretched.
            OnMomentumAfterConstraintDrag = IsRunningByMomentum && _draggingWhileConstraint;
        }

        public override void MoveRelative(Vector3 relative)
        {
            base.MoveRelative(relative);
            RaiseOnRelativeMove(relative);
        }

        private void RaiseOnRelativeMove(Vector3 offset)
        {
            if (OnRelativeMove != null)
            {
                OnRelativeMove(offset);
            }
        }

        public void InstantiateInit()
        {
            _isNeedLateReset = true;
        }

        public override void ResetPosition()
        {
            var baseLayouts = GetComponentsInChildren<BaseLayout>();

            foreach (var baseLayout in baseLayouts)
            {
                baseLayout.Validate();
            }

            base.ResetPosition();
        }

        public Vector2 GetScrollVisibleAreaSize()
        {
            return mPanel.GetViewSize();
        }
    }
}
