/*
 * Polls single-touch input each frame and classifies where a touch began against the form layer's
 * edges. For edge touches it runs a coroutine that feeds per-frame deltas into the base
 * SwipeController drag logic. The base class reports finished swipes through OnSwiped, which acts
 * on them using the recorded starting edge. OnStarting sizes the edge strip; before it runs, the
 * strip is 35 and the root width and height are zero. Polling stops while form animation is
 * disabled or a wizard popup is alive.
 */
using System.Collections;
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Common.Navigation;
using Assets.Views.Base.Wizard2.UI;
using UnityEngine;

namespace Assets.Views.Base.Common.Swipe
{
    /// <summary>
    /// Turns swipes that start in an edge strip into navigation. A left-edge swipe to the right
    /// opens the previous form, and a top-edge swipe down closes the form when vertical swipe is
    /// on.
    /// </summary>
    internal class SwipeFormController : SwipeController
    {
        public bool UseVerticalSwipe;
        public int ResponceSpaceInPercentage = 4;
        private float _height;
        private float _responceSpace = 35;
        private float _width;
        private Vector2 _touchPosition;
        private Directions _touchBorder;
        private bool _isTouched;

        protected override void OnStarting()
        {
            var size = AppViewModel.Layers.GetRootSize(LayerId.Forms);
            _height = size.y;
            _width = size.x;
            // The strip is a percentage of layer width, e.g. 1440 wide at 4% gives 57.6, and the
            // same value is used for the top and bottom strips.
            _responceSpace = _width * ResponceSpaceInPercentage / 100;
        }

        public void Update()
        {
            if (!FormController.EnableFormAnimation)
            {
                return;
            }

            if (WizardPopup.IsAlive())
            {
                return;
            }

            // A new press is taken only when exactly one finger is down; once pressed, release is
            // read from the first touch.
            if (Input.touchCount == 1 && Input.GetTouch(0).phase == TouchPhase.Began)
            {
                _touchPosition = Input.GetTouch(0).position;
                OnPress(true);
            }
            else if (_isTouched && Input.touchCount >= 1)
            {
                if (Input.GetTouch(0).phase == TouchPhase.Ended)
                {
                    OnPress(false);
                }
            }
        }

        public override void OnPress(bool isPressed)
        {
            _isTouched = isPressed;
            if (isPressed)
            {
                // The left and right checks run first, so a corner touch counts as a side edge
                // rather than the top or bottom.
                if (_touchPosition.x < _responceSpace)
                {
                    _touchBorder = Directions.Left;
                }
                else if (_touchPosition.x > (_width - _responceSpace))
                {
                    _touchBorder = Directions.Right;
                }
                else if (_touchPosition.y < _responceSpace)
                {
                    // Screen y grows upward, so a small y is the bottom strip.
                    _touchBorder = Directions.Down;
                }
                else if (_touchPosition.y > (_height - _responceSpace))
                {
                    _touchBorder = Directions.Up;
                }
                else
                {
                    // A touch away from every edge goes to base press handling without the drag
                    // coroutine, so no deltas are fed for it here.
                    base.OnPress(true);
                    return;
                }


                Movement = _touchBorder == Directions.Left || _touchBorder == Directions.Right
                    ? Movements.Horizontal
                    : Movements.Vertical;
                // The swipe must travel half the layer along its axis, e.g. 540 on a 1080-tall
                // layer for a top-edge swipe.
                MinDistanceResponseValue = Movement == Movements.Horizontal ? _width / 2 : _height / 2;

                // The coroutine keeps running until OnPress(false) clears _isTouched.
                StartCoroutine(DragHandler());
            }
            base.OnPress(isPressed);
        }

        public virtual IEnumerator DragHandler()
        {
            while (_isTouched)
            {
                // Each delta is the change since the previous frame, because _touchPosition is
                // moved to the current position after subtracting.
                Vector2 delta = Input.GetTouch(0).position;
                var pos = delta;
                delta -= _touchPosition;
                _touchPosition = pos;
                OnDrag(delta);
                yield return new WaitForEndOfFrame();
            }
        }

        public override void OnSwiped(Directions direction)
        {
            // Only Down and Right swipes act, and each only when it began at the opposite edge.
            switch (direction)
            {
                case Directions.Down:
                    // Down here means the finger moved down from the top strip.
                    if (_touchBorder == Directions.Up && UseVerticalSwipe)
                    {
                        AppViewModel.Forms.Close();
                    }
                    break;
                case Directions.Right:
                    if (_touchBorder == Directions.Left)
                    {
                        AppViewModel.Forms.OpenPrevious();
                    }
                    break;
            }
        }
    }
}
