/*
 * Lets the user pick a range on a list of integer marks using two draggable knobs. Each knob is
 * stored as a 0..1 fraction: the lower one is measured from the left and the upper one from the
 * right, so both grow toward the middle. SetValue snaps them to mark positions and keeps them at
 * least one mark apart. Drags turn the touch point into a fraction through a ray onto the slider's
 * plane. Every accepted change moves the knob and dims the marks outside the range.
 */
using System;
using System.Collections.Generic;
using Assets.Views.Common.Utils;
using UnityEngine;

namespace Assets.Views.Base.TDR
{
    public class TwoWaySlider : MonoBehaviour
    {
        #region members
        public Transform LeftKnob;
        public Transform RightKnob;
        public UIWidget Foreground;

        public GameObject EdgeTemplate;
        public GameObject CenterTemplate;

        public List<int> ScaleBar;

        /// <summary>
        /// _lowerValue and _upperValue are the knob fractions; the offsets hold the gap between a
        /// knob and the touch point, taken at press time.
        /// </summary>
        private float _lowerValue;
        private float _lowerOffset;
        private float _upperValue;
        private float _upperOffset;

        public readonly List<EventDelegate> OnLowerValueChange = new List<EventDelegate>();
        public readonly List<EventDelegate> OnUpperValueChange = new List<EventDelegate>();

        #endregion
        public float LowerValue
        {
            get
            {
                // Converts the fraction to the nearest mark; for example, marks 10,20,30,40,50 and
                // 0.5 give index 2, which is value 30. Reading this needs a non-empty ScaleBar.
                var index = ScaleBar.Count - 1;
                if (index < 0) { index = 0; }
                var value = (int)Math.Round(LowerInnerValue * index);
                return ScaleBar[value];
            }
            set
            {
                // Only a value present in ScaleBar is accepted; anything else logs a warning and
                // leaves the knob in place. This path raises no OnLowerValueChange.
                var index = ScaleBar.FindIndex(s => Math.Abs(s - value) < 0.0001f);
                if(index == -1)
                {
                    Debug.LogWarning("The setting value does not fit the ScaleBar");
                    return;
                }
                var lastIndex = ScaleBar.Count - 1;
                // With a single mark the divisor is held at 1, avoiding division by zero.
                if (lastIndex < 1) { lastIndex = 1; }
                SetValue((float)index / lastIndex, false);
            }
        }

        public float UpperValue
        {
            get
            {
                var index = ScaleBar.Count - 1;
                if (index < 0) { index = 0; }
                // The upper fraction counts from the right, so 1 minus it gives the position from
                // the left.
                var value = (int)Math.Round((1 - UpperInnerValue) * index);
                return ScaleBar[value];
            }
            set
            {
                var index = ScaleBar.FindIndex(s => Math.Abs(s - value) < 0.0001f);
                if (index == -1)
                {
                    Debug.LogWarning("The setting value does not fit the ScaleBar");
                    return;
                }
                var lastIndex = ScaleBar.Count - 1;
                if (lastIndex < 1) { lastIndex = 1; }
                // Converts the index to a position counted from the right. With five marks, 40
                // sits at index 3, so 4-3 = 1 and the fraction is 0.25.
                index = lastIndex - index;
                SetValue((float)index / lastIndex, true);
            }

        }

        public List<int> Scales
        {
            get { return ScaleBar; }
            set
            {
                // The knob fractions are kept; only the mark objects are rebuilt and the knobs
                // repositioned.
                ScaleBar = value;
                ForceUpdate();
            }
        }

        /// <summary>
        /// The drag handlers assign through these setters, which raise the change event only when
        /// SetValue reports a change.
        /// </summary>
        private float LowerInnerValue
        {
            get { return _lowerValue; }  
            set
            {
                if (SetValue(value, false) && EventDelegate.IsValid(OnLowerValueChange))
                {
                    EventDelegate.Execute(OnLowerValueChange);
                }
            }
        }

        private float UpperInnerValue
        {
            get { return _upperValue; }  
            set
            {
                if (SetValue(value, true) && EventDelegate.IsValid(OnUpperValueChange))
                {
                    EventDelegate.Execute(OnUpperValueChange);
                }
            }
        }
        
        /// <summary>
        /// Clamps the request at 0 from below, snaps it to the nearest step, and caps it at offset,
        /// the highest fraction that still leaves one step to the other knob. Example: marks 10..50
        /// (lastIndex 4) with the upper knob at 0.25. A lower request of 0.9 is capped at
        /// 1-0.25-0.25 = 0.5 (mark 30), while 0.3 rounds to 0.25 (mark 20).
        /// </summary>
        private bool SetValue(float value, bool isInverted)
        {
            var oldValue = isInverted ? UpperInnerValue : LowerInnerValue;
            var pairValue = isInverted ? LowerInnerValue : UpperInnerValue;
            // A request equal to the current fraction is rejected before snapping, returning
            // false.
            if (Math.Abs(value - oldValue) < 0.00001f)
            {
                return false;
            }
            var lastIndex = ScaleBar.Count - 1; 
            if (lastIndex < 1) { lastIndex = 1; }
            var offset = 1f - pairValue - 1f / lastIndex;
            var newValue = value < 0f ? 0f : value;
            // The cap itself is not rounded; it lies on a step whenever the other knob does.
            newValue = newValue < offset ? (float)(Math.Round(newValue * lastIndex) / lastIndex) : offset;
            
            var valueChanged = Math.Abs(newValue - oldValue) > 0.00001f;
            if (isInverted)
            {
                _upperValue = newValue;
            }
            else
            {
                _lowerValue = newValue;
            }

            // Knob and marks are redrawn only when the stored fraction actually moved, and the
            // same flag is returned to the caller.
            if (valueChanged)
            {
                UpdateKnobPosition(isInverted);
                UpdateScaleBar();
            }

            return valueChanged;
        }

        [ContextMenu("Force Update")]
        public virtual void ForceUpdate()
        {
            ResetScaleBar();
            Start();
        }

        void Start()
        {
            // Press and drag handlers are hooked, and the knob placed, only for knobs with a 3D or
            // 2D collider, because NGUI delivers these events through colliders.
            if (LeftKnob != null)
            {
                if (LeftKnob.GetComponent<Collider>() != null || LeftKnob.GetComponent<Collider2D>() != null)
                {
                    UIEventListener listener = UIEventListener.Get(LeftKnob.gameObject);
                    listener.onPress += OnPressLeftKnob;
                    listener.onDrag += OnDragLeftKnob;
                    UpdateKnobPosition(false);
                }
            }
            if (RightKnob != null)
            {
                if (RightKnob.GetComponent<Collider>() != null || RightKnob.GetComponent<Collider2D>() != null)
                {
                    UIEventListener listener = UIEventListener.Get(RightKnob.gameObject);
                    listener.onPress += OnPressRightKnob;
                    listener.onDrag += OnDragRightKnob;
                    UpdateKnobPosition(true);
                }
            }
            UpdateScaleBar();
        }

        #region user interaction
        protected void OnPressLeftKnob(GameObject go, bool isPressed)
        {
            // Input from the controller scheme is ignored; only pointer and touch drags move the
            // knobs.
            if ( UICamera.currentScheme == UICamera.ControlScheme.Controller )
                return;
            
            if (isPressed)
            {
                // Remembers how far the knob sits from the touch point, so a drag keeps that
                // distance instead of jumping to the finger. For example, knob 0.5 pressed at 0.47
                // gives an offset of 0.03.
                _lowerOffset = LowerInnerValue - ScreenToValue(UICamera.lastTouchPosition, false);
            }
        }

        protected void OnDragLeftKnob(GameObject go, Vector2 delta)
        {
            if ( UICamera.currentScheme == UICamera.ControlScheme.Controller )
                return;
            
            var val = _lowerOffset + ScreenToValue(UICamera.lastTouchPosition, false);
            // Goes through LowerInnerValue, so snapping, the one-step gap and OnLowerValueChange
            // all apply.
            LowerInnerValue = val;
        }

        protected void OnPressRightKnob(GameObject go, bool isPressed)
        {
            if ( UICamera.currentScheme == UICamera.ControlScheme.Controller )
                return;
            
            if (isPressed)
            {
                // Measured in the inverted, from-the-right fraction that the upper knob uses.
                _upperOffset = UpperInnerValue - ScreenToValue(UICamera.lastTouchPosition, true);
            }
        }

        protected void OnDragRightKnob(GameObject go, Vector2 delta)
        {
            if ( UICamera.currentScheme == UICamera.ControlScheme.Controller )
                return;
            
            var val = _upperOffset + ScreenToValue(UICamera.lastTouchPosition, true);
            UpperInnerValue = val;
        }
        #endregion

        float ScreenToValue(Vector2 screenPos, bool isInverted)
        {
            var trans = transform;
            var cam = UICamera.currentCamera;
            // The plane passes through the slider and faces along its local back axis. The touch
            // ray is intersected with it, and the hit is taken into the slider's local space.
            var plane = new Plane(trans.rotation * Vector3.back, trans.position);
            Ray ray = cam.ScreenPointToRay(screenPos);
            float dist;

            // If the ray misses the plane, the current fraction is returned, so the knob stays
            // still.
            if (!plane.Raycast(ray, out dist))
                return isInverted ? UpperInnerValue : LowerInnerValue;

            return LocalToValue(trans.InverseTransformPoint(ray.GetPoint(dist)), isInverted);
        }

        float LocalToValue(Vector2 localPos, bool isInverted)
        {
            if (Foreground != null)
            {
                var corners = Foreground.localCorners;
                var width = (corners[2] - corners[0]);
                // Account for the widget pivot
                float val = (localPos.x - corners[0].x) / width.x;
                // corners[0] and corners[2] are Foreground's bottom-left and top-right, so val
                // runs from 0 at its left edge to 1 at its right, and falls outside that range
                // when dragged past the ends.
                return isInverted ? 1f - val : val;
            }

            // Without Foreground, the current fraction comes back unchanged.
            return isInverted ? UpperInnerValue : LowerInnerValue;
        }

        void UpdateKnobPosition(bool isInverted)
        {
            var knob = isInverted ? RightKnob : LeftKnob;
            // Turns the upper knob's from-right fraction back into a from-left position.
            var value = isInverted ? 1f - UpperInnerValue : LowerInnerValue;
            if (knob == null || Foreground == null) { return; }
            
            var widget = Foreground;
            var corners = widget.localCorners;
            var handle = widget.cachedTransform;
            
            // These are Foreground's corners in world space; the knob travels between the
            // midpoints of its left and right edges.
            for (var i = 0; i < 4; ++i) { corners[i] = handle.TransformPoint(corners[i]); }
            
            var startPoint = Vector3.Lerp(corners[0], corners[1], 0.5f);
            var endPoint = Vector3.Lerp(corners[2], corners[3], 0.5f);
            
            var lerp = Vector3.Lerp(startPoint, endPoint, value);
            SetThumbPosition(knob, lerp);
        }

        private void SetThumbPosition(Transform thumb, Vector3 worldPos)
        {
            var parent = thumb.parent;
            if (parent != null)
            {
                // Snaps to whole local units with z = 0, and writes only on a move of more than
                // 0.001.
                worldPos = parent.InverseTransformPoint(worldPos);
                worldPos.x = Mathf.Round(worldPos.x);
                worldPos.y = Mathf.Round(worldPos.y);
                worldPos.z = 0f;

                if (Vector3.Distance(thumb.localPosition, worldPos) > 0.001f)
                {
                    thumb.localPosition = worldPos;
                }
            }
            else if (Vector3.Distance(thumb.position, worldPos) > 0.00001f)
            {
                thumb.position = worldPos;
            }
        }

        void CleanupObject(GameObject obj)
        {
            var children = new List<GameObject>();
            // Children are collected first, because destroying them inside the foreach would
            // change the list being walked.
            foreach (Transform child in obj.transform) { children.Add(child.gameObject); }
            children.ForEach(UnityEngine.Object.DestroyImmediate);
        }

        void ResetScaleBar()
        {
            Transform scale = transform.Find("Scale");
            if (scale == null)
            {
                return;
            }
            CleanupObject(scale.gameObject);
            float scalesWidth = 0f;
            for (int k = 0; k < ScaleBar.Count; k++)
            {
                int title = ScaleBar[k];
                // Mark labels show the integer values themselves; the first and last marks use
                // EdgeTemplate.
                GameObject template = (k == 0 || k == ScaleBar.Count - 1) ? EdgeTemplate : CenterTemplate;
                if (template != null)
                {
                    GameObject scaleTag = scale.gameObject.AddChildWithInit(template);
                    scaleTag.name = string.Format("{0}", k);
                    scalesWidth += scaleTag.GetComponent<UIWidget>().width;
                    Transform titleLabel = scaleTag.transform.Find("TitleLabel");
                    if (titleLabel != null)
                    {
                        UILabel label = titleLabel.GetComponent<UILabel>();
                        if (label != null)
                        {
                            label.text = string.Format("{0}", title);
                        }
                    }
                }
            }

            var lineLayout = scale.GetComponent<Assets.Views.Common.Layouts.LineLayout>();
            var barWidget = transform.Find("Background").GetComponent<UIWidget>();
            if (lineLayout != null && barWidget != null && ScaleBar.Count > 1)
            {
                // Divides the bar width left over after the marks among the gaps. For example,
                // width 400 with five marks of 40 (200 total) gives (400-200)/4 = 50. This needs a
                // child named Background.
                float gap = (barWidget.width - scalesWidth) / (ScaleBar.Count - 1);
                lineLayout.Gap.x = gap;
            }
        }

        void UpdateScaleBar()
        {
            Transform scale = transform.Find("Scale");
            if (scale == null)
            {
                return;
            }

            var index = ScaleBar.Count - 1;
            if (index < 0) { index = 0; }
            // These are the mark indices of the two knobs. For example, with five marks, lower
            // 0.25 and upper 0.25 give 1 and 3, so children 1 to 3 are opaque.
            var lowerInnerIndex = Math.Round(LowerInnerValue * index);
            var upperInnerIndex = Math.Round((1f - UpperInnerValue) * index);

            for (int i = 0; i < scale.transform.childCount; i++)
            {
                Transform scaleItem = scale.transform.GetChild(i);
                // Only alpha changes: marks inside the range get 1, the rest get 0.5, and the
                // existing RGB is kept.
                var alpha = i >= lowerInnerIndex && i <= upperInnerIndex ? 1f : 0.5f;
                var blueSeparator = scaleItem.transform.Find("BlueSeparator").GetComponent<UISprite>();
                var clr = blueSeparator.color;
                clr.a = alpha;
                blueSeparator.color = clr;
                var titleLabel = scaleItem.transform.Find("TitleLabel").GetComponent<UILabel>();
                clr = titleLabel.color;
                clr.a = alpha;
                titleLabel.color = clr;
            }
        }
    }
}
