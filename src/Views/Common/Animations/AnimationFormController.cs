/*
 * Slides form screens by moving this object's transform with a position tween, or by handing
 * vertical moves to a CameraAnimationController, and runs queued callbacks when a move ends.
 * AnimateOpenForm and AnimateCloseForm turn a FormOpenMethod into a Methods direction, queue the
 * caller's callback and call Move. The tween's finish hook, set in Start, and the camera move both
 * end in OnFinishAnim, which drains the queue and raises OnMovingCompleted. Start must have run
 * before any animate call, since it fetches the tweener, the camera animation and the page size
 * that Move uses.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Assets.Common.PerformanceProfiler;
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Common.Navigation;
using UnityEngine;

namespace Assets.Views.Common.Animations
{
    public class AnimationFormController : MonoBehaviour, IAnimationFormController
    {
        /// <summary>
        /// Shared by every instance: the x offset of the current page, changed in whole page widths
        /// from _sides.x. With a page width of 1024, Clean sets it to (0,0), and two NextPage opens
        /// then take it to (2048,0).
        /// </summary>
        public static Vector2 CurrentPosition = Vector2.zero;

        private UICamera _currentCamera;
        private TweenPosition _tweener;
        private Vector3 _endPosition;
        private CameraAnimationController _cameraAnimation;
        /// <summary>
        /// Size of the Forms layer root, read in Start; its x is the step for page moves.
        /// </summary>
        private Vector2 _sides;
        /// <summary>
        /// Set by Move and cleared in OnFinishAnim. While it is set, a new open first stops the
        /// running camera animation and snaps to _endPosition.
        /// </summary>
        private bool _isMoving;

        public event Action OnMovingCompleted;

        private readonly List<UICamera> _disabledCams = new List<UICamera>();
        private readonly List<Action> _listOnFinished = new List<Action>();

        public bool CameraActive
        {
            get { return _currentCamera.cachedCamera.enabled; }
            set { _currentCamera.cachedCamera.enabled = value; }
        }

        /// <summary>
        /// Setting false disables every NGUI camera in UICamera.list and remembers them. Setting
        /// true re-enables the remembered cameras that still exist and forgets them. Reading it
        /// gives true when no cameras are held disabled.
        /// </summary>
        public bool ClickActive
        {
            set
            {
                if(value)
                {
                    foreach (var camera in _disabledCams)
                    {
                        if(camera)
                            camera.enabled = true;
                    }

                    _disabledCams.Clear();
                }
                else
                {
                    for (int i = 0; i < UICamera.list.size; i++)
                        _disabledCams.Add(UICamera.list.buffer[i]);

                    foreach (var camera in _disabledCams)
                        camera.enabled = false;
                }
            }
            get { return _disabledCams.Count == 0; }
        }

        /// <summary>
        /// Each missing component is logged and ends setup early, leaving the later fields unset.
        /// </summary>
        public void Start()
        {
            UIRoot root = GetComponentInParent<UIRoot>();

            if (root == null)
            {
                Debug.LogError("UIRoot not found");
                return;
            }

            _tweener = GetComponent<TweenPosition>();

            if (_tweener == null)
            {
                Debug.LogError("TweenPosition not found");
                return;
            }

            _cameraAnimation = GetComponent<CameraAnimationController>();

            if (_cameraAnimation == null)
            {
                Debug.LogError("CameraAnimationController not found");
                return;
            }

            _sides = AppViewModel.Layers.GetRootSize(LayerId.Forms);

            _currentCamera = GetComponent<UICamera>();
            _currentCamera.transform.localPosition = Vector3.zero;
            _tweener.SetOnFinished(OnFinishAnim);
        }

        public void AnimateOpenForm(IAnimatedForm form, FormOpenMethod method, object state, Action onOpened = null)
        {
            var direction = GetDirection(method);
            // Both are keyed by this object's hash code. The Fps20 action stays until
            // AnimateCloseForm removes it; the scroll event stays until OnFinishAnim removes it.
            FPSManager.AddScrollAccelerationEvent(gameObject.GetHashCode());
            FPSManager.AddFpsAction(FPSManager.FPSState.Fps20, gameObject.GetHashCode());

            switch (method)
            {
                    case FormOpenMethod.Clean:
                        CurrentPosition = Vector2.zero;
                        break;
                    case FormOpenMethod.NextPage:
                        CurrentPosition.x += _sides.x;
                        break;
                    case FormOpenMethod.PrevPage:
                        CurrentPosition.x -= _sides.x;
                        break;
            }
            form.SetSides(CurrentPosition, _sides);
            form.Open(method, state);

            // Finishing the interrupted move at once makes the new move start from where the old
            // one was headed, not from a point partway through the tween.
            if (_isMoving)
            {
                _cameraAnimation.ForceStop();
                gameObject.transform.localPosition = _endPosition;
            }

            _listOnFinished.Add(onOpened);
            Move(direction);
        }

        /// <summary>
        /// Only Clean starts a move here. For other methods the callback stays queued until some
        /// later move finishes.
        /// </summary>
        public void AnimateCloseForm(IAnimatedForm form, FormOpenMethod method, Action onClosed = null)
        {
            _listOnFinished.Add(onClosed);
            FPSManager.AddScrollAccelerationEvent(gameObject.GetHashCode());
            FPSManager.RemoveFpsAction(FPSManager.FPSState.Fps20, gameObject.GetHashCode());
            switch (method)
            {
                case FormOpenMethod.Clean:
                {
                        var direction = GetDirection(method, false);
                        Move(direction);
                    break;

                }
            }
        }

        public enum Methods
        {
            MoveDown,
            MoveUp,
            MoveLeft,
            MoveRight,
            None,
        }

        /// <summary>
        /// _endPosition starts as the current position and is shifted by a page width for side
        /// moves, while MoveUp snaps to the origin and resets the camera. Side moves queue a camera
        /// UpdatePosition and start the tween a frame later. Every other direction, None included,
        /// runs a camera move over the tween's duration: MoveDown maps to camera Up and the rest to
        /// camera Down.
        /// </summary>
        public void Move(Methods direction)
        {
            _isMoving = true;
            _endPosition = gameObject.transform.localPosition;

            switch (direction)
            {
                case Methods.MoveUp:
                    gameObject.transform.localPosition = _endPosition = Vector3.zero;
                    _cameraAnimation.Reset();
                    break;
                case Methods.MoveLeft:
                    _endPosition.x -= _sides.x;
                    break;
                case Methods.MoveRight:
                    _endPosition.x += _sides.x;
                    break;
                case Methods.MoveDown:
                    _cameraAnimation.UpdatePosition();
                    break;
            }

            if (direction == Methods.MoveLeft || direction == Methods.MoveRight)
            {
                _listOnFinished.Add(_cameraAnimation.UpdatePosition);
                StartCoroutine(Animation());
            }
            else
            {
                _cameraAnimation.Move(direction == Methods.MoveDown ? CameraAnimationController.MoveDirections.Up : CameraAnimationController.MoveDirections.Down, _tweener.duration, OnFinishAnim);
            }
        }

        /// <summary>
        /// Opening: Clean gives MoveUp, NextPage gives MoveRight and PrevPage gives MoveLeft.
        /// Closing: Clean gives MoveDown, NextPage gives None and PrevPage still gives MoveLeft.
        /// Any other method gives None.
        /// </summary>
        private static Methods GetDirection(FormOpenMethod method, bool isOpen = true)
        {
            var direction = Methods.None;
            switch (method)
            {
                case FormOpenMethod.Clean:
                    direction = isOpen ? Methods.MoveUp : Methods.MoveDown;
                    break;

                case FormOpenMethod.NextPage:
                    if (isOpen)
                        direction = Methods.MoveRight;
                    break;

                case FormOpenMethod.PrevPage:
                    direction = Methods.MoveLeft;
                    break;
            }
            return direction;
        }

        /// <summary>
        /// Waits one frame, then tweens toward _endPosition with the stored duration and curve.
        /// </summary>
        private IEnumerator Animation()
        {
            yield return null;
            TweenPosition.Begin(gameObject, _tweener.duration, _endPosition, _tweener.animationCurve);
        }

        /// <summary>
        /// The moving flag and the scroll event are cleared before the callbacks run, so a callback
        /// may start a new move.
        /// </summary>
        private void OnFinishAnim()
        {
            _isMoving = false;
            FPSManager.RemoveScrollAccelerationEvent(gameObject.GetHashCode());

            // The list is taken and cleared before the callbacks run, so a callback added while
            // they run waits for the next finished move.
            var finished = _listOnFinished.ToArray();
            _listOnFinished.Clear();
            foreach (var methodToCall in finished)
                if (methodToCall != null)
                    methodToCall();

            if (OnMovingCompleted != null)
                OnMovingCompleted();
        }
    }
}
