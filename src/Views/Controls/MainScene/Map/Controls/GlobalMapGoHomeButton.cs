/*
 * Shows a fading go-home indicator that points from the current map view toward the user's
 * position. UpdateStaticButton only rotates the arrow. UpdateButtonForInner moves the control
 * inside the container by a radius-shortened offset. UpdateButton snaps the control to one of
 * eight edge positions and places the arrow icon around it. Each call fades the indicator in,
 * cancels any pending hide and restarts DelayedHide, which fades it out after HideDelay seconds.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Assets.Views.Controls.MainScene.Map.Controls
{
    public class GlobalMapGoHomeButton : MonoBehaviour
    {
        public UIWidget Container;
        public Transform Arrow;
        public UIWidget Icon;
        public UIWidget Control;
        public UILabel Label;
        public TweenAlpha Tween;

        /// <summary>
        /// Set when an inner update arrives while the object is inactive, since a coroutine cannot
        /// be started then; OnEnable shows the indicator instead.
        /// </summary>
        private bool _dirty;
        /// <summary>
        /// One of eight sectors covering 360 degrees.
        /// </summary>
        private const float SectorAngle = 45f;

        public float HideDelay = 2;
        public bool Visible { get; private set; }

        /// <summary>
        /// Names where the user lies relative to the current view, counter-clockwise from Left,
        /// matching CalculateAngle's sector index.
        /// </summary>
        public enum CurrentArrowState
        {
            Left,
            BottomLeft,
            Bottom,
            RightBottom,
            Right,
            TopRight,
            Top,
            LeftTop
        }

        protected void Start()
        {
            Visible = false;
            // Starts hidden and transparent until Show plays the fade-in tween.
            Container.alpha = 0;
        }

        protected void OnEnable()
        {
            if(!_dirty) return;
            _dirty = false;
            Show();
            StartCoroutine("DelayedHide");
        }

        public void UpdateStaticButton(Vector3 userPosition, Vector3 currentPosition, string text)
        {
            if (!gameObject.activeSelf || !gameObject.activeInHierarchy)
            {
                return;
            }
            Show();
            // Restarting the hide keeps the indicator visible for HideDelay seconds after the last
            // update.
            if (gameObject.activeSelf && gameObject.activeInHierarchy) StartCoroutine("DelayedHide");

            Vector3 directionVector = userPosition - currentPosition;
            UpdateArrow(directionVector);
            Label.text = text;
        }

        public void UpdateButtonForInner(Vector3 userPosition, Vector3 currentPosition, float areaSize, float scale,string text)
        {
            Vector3 directionVector = userPosition - currentPosition;

            // Inside the radius the indicator hides; otherwise the vector has been shortened by
            // areaSize.
            if (!ConstrainWithRadius(ref directionVector, areaSize))
            {
                Hide();
                return;
            }
            if (!gameObject.activeSelf || !gameObject.activeInHierarchy)
            {
                _dirty = true;
            }
            else
            {
                _dirty = false;
                Show();
                StartCoroutine("DelayedHide");
            } 

            Label.text = text;

            CurrentArrowState side;
            float angle;
            CalculateAngle(userPosition, currentPosition, out side, out angle);

            // Divides by scale, then clamps each axis to half the container minus half the control
            // so the control stays inside. An 800-wide container with a 100-wide control allows up
            // to 350.
            directionVector.x /= scale;
            directionVector.y /= scale;
            directionVector.x = Mathf.Sign(directionVector.x) * Mathf.Min(Mathf.Abs(directionVector.x), Container.width / 2f - Control.width / 2f);
            directionVector.y = Mathf.Sign(directionVector.y) * Mathf.Min(Mathf.Abs(directionVector.y), Container.height / 2f - Control.height / 2f);

            Control.transform.localPosition = directionVector;
            UpdateArrow(side, angle);
        }

        public void UpdateButton(Vector3 userPosition, Vector3 currentPosition, string text)
        {
        
            if (!gameObject.activeSelf || !gameObject.activeInHierarchy)
            {
                return;
            }
            Show();
            if(gameObject.activeSelf && gameObject.activeInHierarchy) StartCoroutine("DelayedHide");

            Label.text = text;

            CurrentArrowState side;
            float angle;
            CalculateAngle(userPosition, currentPosition, out side, out angle);
            UpdateArrow(side, angle);
            UpdateControl(side, angle);
        }

        private void UpdateArrow(Vector3 position)
        {
            // Arrow angle in degrees from the +x axis, counter-clockwise, toward the user.
            float angle = Mathf.Atan2(position.y, position.x) * Mathf.Rad2Deg;

            Vector3 eulers = Vector3.zero;
            eulers.z = angle;
            Arrow.transform.localEulerAngles = eulers;
        }

        private void UpdateArrow(CurrentArrowState side, float offset)
        {
            // Extends the control by half the icon's size, so the icon sits outside the control's
            // edges.
            Vector2 widgetSize = new Vector2(Control.width + Icon.width / 2f, Control.height + Icon.height / 2f);
            int baseSize = Icon.width;
            // Runs from -0.5 at a sector's start to 0.5 at its end and is zero at its centre; an
            // offset of 28.2 degrees gives about 0.13.
            float offsetModifier = offset / SectorAngle - .5f;

            Vector3 eulers = Vector3.zero;
            Vector2 position = Vector2.zero;
            UIWidget.Pivot pivot = UIWidget.Pivot.Right;

            switch (side)
            {
                case CurrentArrowState.TopRight:
                    position.x = widgetSize.x / 2;
                    position.y = widgetSize.y / 2;
                    eulers.z = 1 * SectorAngle;
                    break;
                case CurrentArrowState.Right:
                    // Side sectors push the icon out by half its width and slide it along the
                    // edge, scaled by the modifier, over the span left after the icon.
                    position.x = widgetSize.x / 2 + baseSize / 2f;
                    position.y = (widgetSize.y - baseSize) * offsetModifier;
                    break;
                case CurrentArrowState.RightBottom:
                    position.x = widgetSize.x / 2;
                    position.y = -widgetSize.y / 2;
                    eulers.z = -1 * SectorAngle;
                    break;
                case CurrentArrowState.Bottom:
                    position.y = -widgetSize.y / 2;
                    position.x = (widgetSize.x - baseSize) * offsetModifier;
                    eulers.z = -2 * SectorAngle;
                    pivot = UIWidget.Pivot.Center;
                    break;
                case CurrentArrowState.BottomLeft:
                    position.x = -widgetSize.x / 2;
                    position.y = -widgetSize.y / 2;
                    eulers.z = -3 * SectorAngle;
                    break;
                case CurrentArrowState.Left:
                    position.x = -widgetSize.x / 2 - baseSize / 2f;
                    // Left and Top negate the modifier because their edges run against the angle's
                    // counter-clockwise growth; this keeps the slide pointing at the user.
                    eulers.z = -4 * SectorAngle;
                    position.y = -(widgetSize.y - baseSize) * offsetModifier;
                    break;
                case CurrentArrowState.LeftTop:
                    position.x = -widgetSize.x / 2;
                    position.y = widgetSize.y / 2;
                    eulers.z = 3 * SectorAngle;
                    break;
                case CurrentArrowState.Top:
                    position.y = widgetSize.y / 2;
                    position.x = -(widgetSize.x - baseSize) * offsetModifier;
                    eulers.z = 2 * SectorAngle;
                    pivot = UIWidget.Pivot.Center;
                    break;
            }

            Icon.pivot = pivot;
            Icon.transform.localPosition = position;
            Icon.transform.localEulerAngles = eulers;
        }

        private void UpdateControl(CurrentArrowState side, float offsetAngle)
        {
            Vector2 mapSize = new Vector2(Container.width, Container.height);
            Vector2 widgetSize = new Vector2(Control.width, Control.height);
            // Uses the same -0.5..0.5 modifier as UpdateArrow. Side sectors slide the control
            // along an edge, and corner sectors pin it to a container corner. Example: Right with
            // container height 600, control 100 and modifier 0.13 gives y of about 65.
            float offsetModifier = offsetAngle / SectorAngle - .5f;

            Vector2 position = Vector2.zero;

            switch (side)
            {
                case CurrentArrowState.TopRight:
                    position.x = mapSize.x / 2 - widgetSize.x / 2;
                    position.y = mapSize.y / 2 - widgetSize.y / 2;
                    break;
                case CurrentArrowState.Right:
                    position.x = mapSize.x / 2 - widgetSize.x / 2;
                    position.y = (mapSize.y - widgetSize.y) * offsetModifier;
                    break;
                case CurrentArrowState.RightBottom:
                    position.x = mapSize.x / 2 - widgetSize.x / 2;
                    position.y = -mapSize.y / 2 + widgetSize.y / 2;
                    break;
                case CurrentArrowState.Bottom:
                    position.x = (mapSize.x - widgetSize.x) * offsetModifier;
                    position.y = -mapSize.y / 2 + widgetSize.y / 2;
                    break;
                case CurrentArrowState.BottomLeft:
                    position.x = -mapSize.x / 2 + widgetSize.x / 2;
                    position.y = -mapSize.y / 2 + widgetSize.y / 2;
                    break;
                case CurrentArrowState.Left:
                    position.x = -mapSize.x / 2 + widgetSize.x / 2;
                    position.y = -(mapSize.y - widgetSize.y) * offsetModifier;
                    break;
                case CurrentArrowState.LeftTop:
                    position.x = -mapSize.x / 2 + widgetSize.x / 2;
                    position.y = mapSize.y / 2 - widgetSize.y / 2;
                    break;
                case CurrentArrowState.Top:
                    position.x = -(mapSize.x - widgetSize.x) * offsetModifier;
                    position.y = mapSize.y / 2 - widgetSize.y / 2;
                    break;
            }

            Control.transform.localPosition = position;
        }

        private static void CalculateAngle(Vector3 usersPosition, Vector3 currentPosition, out CurrentArrowState arrowSide, out float offset)
        {
            // Takes the angle of current minus user, so 0 degrees means the user lies to the left,
            // matching Left at index 0.
            double angle = (180.0 * Math.Atan2(currentPosition.y - usersPosition.y, currentPosition.x - usersPosition.x)) / Math.PI;

            // Shifting by 22.5 centres each 45-degree sector on its direction. Atan2 gives
            // -180..180, so after the shift and wrap the angle is in 0..360 and the index stays
            // within 0..7.
            angle += 22.5f;

            if (angle < 0) angle += 360;

            angle %= 360;

            var state = angle/45;

            // Example: current minus user of (10, 1) is about 5.7 degrees, or 28.2 after the
            // shift, giving Left with offset 28.2.
            offset = (float)(angle % 45);

            arrowSide = (CurrentArrowState)(int)state;
        }

        public void Show()
        {
            // Stops any pending hide before the visibility check, so a fresh update keeps an
            // already visible indicator from fading.
            StopCoroutine("DelayedHide");
            if(Visible) return;
            Tween.PlayForward();
            Visible = true;
        }

        public void Hide()
        {
            if (gameObject.activeSelf)
            {
                StopCoroutine("DelayedHide");
            }
            if(!Visible) return;
            Tween.PlayReverse();
            Visible = false;
        }
        private IEnumerator DelayedHide()
        {
            // The coroutine is started by name so that Show and Hide can stop it by that name.
            yield return new WaitForSeconds(HideDelay);
            Hide();
        }

        private static CurrentArrowState InverseArrowState(CurrentArrowState state)
        {
            int intState = (int)state;
            // Adding or subtracting four reaches the opposite direction; for example, Left (0) and
            // Right (4).
            if (intState < 4)
            {
                intState += 4;
            }
            else
            {
                intState -= 4;
            }
            return (CurrentArrowState)intState;
        }

        private bool ConstrainWithRadius(ref Vector3 pos, float raidusDelta)
        {
            float radius = pos.magnitude;
            // Within the radius, returns false and leaves pos unchanged.
            if (radius <= raidusDelta)
            {
                return false;
            }

            // Scales x and y by 1 - delta/radius, which shortens the vector by delta along its
            // direction: (300, 400) with delta 100 becomes (240, 320). z is left as it was.
            pos.x = pos.x * (1 - (raidusDelta / radius));
            pos.y = pos.y * (1 - (raidusDelta / radius));

            return true;
        }
    }
}
