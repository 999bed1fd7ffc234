/*
 * Extends the NGUI draggable camera so it clamps to its bounds on Start. When SubscribeToBounds is
 * set, it clamps again whenever the UIRect on the bounds root moves or resizes.
 */
namespace Assets.Views.Base.Common.Cameras
{
    using UnityEngine;

    /// <summary>
    /// Inherits from NGUI's dragable camera to add some features.
    /// </summary>
    public class DraggableCamera : UIDraggableCamera
    {
        #region Fields

        public bool SubscribeToBounds;

        private UIRect _subscribedRect;

        public bool ConstraintOnStart = true;

        #endregion

        #region Inherited

        protected override void Start()
        {
            base.Start();
            if (ConstraintOnStart)
            {
                ConstrainToBounds(true);
            }
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Subscribes only when rootForBounds carries a UIRect, and keeps that rect so OnDisable
        /// unsubscribes from the same object.
        /// </summary>
        protected void OnEnable()
        {
            if (!SubscribeToBounds || !rootForBounds)
            {
                return;
            }
            _subscribedRect = rootForBounds.GetComponent<UIRect>();
            if (!_subscribedRect)
            {
                return;
            }
            _subscribedRect.OnPositionChanged += OnBoundsChanged;
            _subscribedRect.OnSizeChanged += OnBoundsChanged;
        }

        protected void OnDisable()
        {
            if (!SubscribeToBounds)
            {
                return;
            }
            if (!_subscribedRect)
            {
                return;
            }
            _subscribedRect.OnPositionChanged -= OnBoundsChanged;
            _subscribedRect.OnSizeChanged -= OnBoundsChanged;
            // Cleared so that a later OnEnable looks the rect up again.
            _subscribedRect = null;
        }

        /// <summary>
        /// Reapplies the same constraint Start uses, so the view stays inside the moved or resized
        /// bounds.
        /// </summary>
        private void OnBoundsChanged()
        {
            ConstrainToBounds(true);
        }

        #endregion
    }
}
