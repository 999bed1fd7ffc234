/*
 * Wraps a notification widget's position and alpha tweens. Move and Hide restart the tweens with
 * new endpoints, IsMoving and IsHiding report whether each tween component is active and enabled,
 * and OnMovingFinished and OnHidingFinished forward to any listeners.
 */
using System;
using UnityEngine;

namespace Assets.Views.Base.Controls.MainScene.Notification
{
    public class Notification : MonoBehaviour
    {
        private TweenPosition _tweenPosition;
        private TweenAlpha _tweenAlpha;

        public Action MovingFinished;
        public Action<Notification> HidingFinished;

        public void Hide()
        {
            if (IsHiding()) return;
            // A widget already below 0.2 alpha counts as hidden, so no fade starts and
            // HidingFinished is not raised from here.
            if (GetComponent<UIWidget>().alpha < 0.2f) return;

            _tweenAlpha.from = GetComponent<UIWidget>().alpha;
            _tweenAlpha.to = 0;
            _tweenAlpha.ResetToBeginning();
            _tweenAlpha.PlayForward();
        }

        public void Move(Vector3 position)
        {
            if (transform.position == position) return;

            // The tween starts from the current local position, so a restart mid-move continues
            // from where the widget stands.
            _tweenPosition.from = transform.localPosition;
            _tweenPosition.to = position;
            _tweenPosition.ResetToBeginning();
            _tweenPosition.PlayForward();
        }

        public void StopMoving()
        {
            _tweenPosition.Stop();
            // Disabling the tween makes IsMoving return false right away.
            _tweenPosition.enabled = false;
        }

        public bool IsMoving()
        {
            return _tweenPosition.isActiveAndEnabled;
        }

        public bool IsHiding()
        {
            return _tweenAlpha.isActiveAndEnabled;
        }

        public void OnMovingFinished()
        {
            if (MovingFinished != null)
            {
                MovingFinished();
            }
        }

        public void OnHidingFinished()
        {
            if (HidingFinished != null)
            {
                HidingFinished(this);
            }
        }

        protected void Awake()
        {
            _tweenPosition = GetComponent<TweenPosition>();
            _tweenAlpha = GetComponent<TweenAlpha>();
        }
    }
}
