/*
 * Shows a progress bar over a list of labeled marks. Value is clamped to the range from 0 to the
 * last mark's Value. It is then mapped piecewise onto a 0..1 position in which the marks sit
 * evenly spaced, whatever their values. The knob is placed at that position across Background;
 * marks at or below Value are tinted with ScaleColor and the rest are dimmed. ForceUpdate, which
 * assigning Scales also reaches, rebuilds the mark objects from templates before repositioning and
 * recoloring.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Views.Common.Utils;
using UnityEngine;

using Vector3 = UnityEngine.Vector3;

namespace Assets.Views.Base.TDR
{
    public class ScaledProgress : MonoBehaviour
    {
        [Serializable]
        public struct SkaleData
        {
            public int Value;
            public string Title;
        }

        public Transform Knob;
        public UIWidget Background;
        public UIWidget Foreground;

        public GameObject EdgeTemplate;
        public GameObject CenterTemplate;
        public GameObject ScalesConteiner;

        public List<SkaleData> ScaleBar;
        public Color ScaleColor = Color.white; 

        /// <summary>
        /// _value holds the clamped amount and _innerValue its 0..1 position along the bar;
        /// UpdateValue recomputes both together.
        /// </summary>
        private float _value;
        private float _innerValue;
        public readonly List<EventDelegate> OnValueChange = new List<EventDelegate>();
        
        public void SetColorAndUpdate(Color color)
        {
            ScaleColor = color;
            UpdateScaleBar();
        }

        public float Value
        {
            get { return _value; }
            set
            {
                // The knob, the marks and the OnValueChange listeners are touched only on a real
                // change, so assigning the same value twice does nothing.
                var valueChanged = UpdateValue(value);
                if (valueChanged)
                {
                    UpdateKnobPosition();
                    UpdateScaleBar();
                }
                if (valueChanged && EventDelegate.IsValid(OnValueChange))
                {
                    EventDelegate.Execute(OnValueChange);
                }
            }
        }

        public List<SkaleData> Scales
        {
            get { return ScaleBar; }
            set
            {
                if (value == null)
                {
                    return;
                }
                ScaleBar = value;
                // Reclamps the current value against the new last mark before rebuilding; this
                // path raises no OnValueChange.
                UpdateValue(Value);
                ForceUpdate();
            }
        }

        [ContextMenu("Force Update")]
        public virtual void ForceUpdate()
        {
            ResetScaleBar();
            Start();
        }

        void Start()
        {
            if (Knob != null) { UpdateKnobPosition(); }
            UpdateScaleBar();
        }

        void UpdateKnobPosition()
        {
            if (Knob == null || Background == null)
            {
                return;
            }
            var widget = Background;
            var corners = widget.localCorners;
            var handle = widget.cachedTransform;
            // NGUI localCorners run bottom-left, top-left, top-right, bottom-right in the widget's
            // own space. Converting them to world space lets SetThumbPosition place a knob that
            // sits under a different parent.
            for (var i = 0; i < 4; ++i) { corners[i] = handle.TransformPoint(corners[i]); }
            // The track runs from the middle of the left edge to the middle of the right edge.
            var startPoint = Vector3.Lerp(corners[0], corners[1], 0.5f);
            var endPoint = Vector3.Lerp(corners[2], corners[3], 0.5f);
            var lerp = Vector3.Lerp(startPoint, endPoint, _innerValue);
            SetThumbPosition(Knob, lerp);
        }

        void SetThumbPosition(Transform thumb, Vector3 worldPos)
        {
            var parent = thumb.parent;
            if (parent != null)
            {
                // Under a parent, the position is snapped to whole local units with z flattened to
                // 0. It is written only if it moved by more than 0.001, which avoids needless
                // transform changes.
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
            // Children are gathered before any is destroyed, because DestroyImmediate inside the
            // foreach would change the child list being walked.
            foreach (Transform child in obj.transform) { children.Add(child.gameObject); }
            children.ForEach(UnityEngine.Object.DestroyImmediate);
        }

        void ResetScaleBar()
        {
            if (ScalesConteiner == null)
            {
                return;
            }
            
            CleanupObject(ScalesConteiner.gameObject);
            float scalesWidth = 0f;
            for (int k = 0; k < ScaleBar.Count; k++)
            {
                string title = ScaleBar[k].Title;
                // The first and last marks use EdgeTemplate and inner ones use CenterTemplate; a
                // missing template simply leaves that mark out.
                GameObject template = (k == 0 || k == ScaleBar.Count - 1) ? EdgeTemplate : CenterTemplate;
                if (template != null)
                {
                    GameObject scale = ScalesConteiner.gameObject.AddChildWithInit(template);
                    scale.name = string.Format("{0}", k);
                    scalesWidth += scale.GetComponent<UIWidget>().width;
                    Transform titleLabel = scale.transform.Find("TitleLabel");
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

            var lineLayout = ScalesConteiner.GetComponent<Assets.Views.Common.Layouts.LineLayout>();
            var barWidget = transform.Find("Background").GetComponent<UIWidget>();
            if (lineLayout != null && barWidget != null && ScaleBar.Count > 1)
            {
                // Spreads the marks across Background. For example, width 400 with four marks of
                // 40 each (160 total) gives a gap of (400-160)/3 = 80. With one mark or none this
                // is skipped, avoiding division by zero.
                float gap = (barWidget.width - scalesWidth) / (ScaleBar.Count - 1);
                lineLayout.Gap.x = gap;
            }
        }

        void UpdateScaleBar()
        {
            Transform scaleBar = transform.Find("Scale");
            if (scaleBar == null)
            {
                return;
            }

            // Ends as the last index whose Value is at or below _value, or -1 if there is none.
            // For example, marks 0,10,50,100 with _value 30 give 1, so children 0 and 1 are lit.
            int lightScaleIndex = -1;
            for (int i = 0; i < ScaleBar.Count; i++)
            {
                if (ScaleBar[i].Value <= _value)
                {
                    lightScaleIndex = i;
                }
            }

            // Children of Scale are matched to marks by index, and each must have BlueSeparator
            // and TitleLabel children with those components.
            for (int i = 0; i < scaleBar.transform.childCount; i++)
            {
                Transform scaleItem = scaleBar.transform.GetChild(i);
                var alpha = i <= lightScaleIndex ? 1f : 0.5f;
                UpdateScaleColor(scaleItem, i <= lightScaleIndex ? ScaleColor : Color.white, alpha);
            }
           
            if (Foreground != null)
            {
                Foreground.color = ScaleColor;
            }
        }

        void UpdateScaleColor(Transform childTransform, Color newColor, float alpha)
        {
            var panelSeparator = childTransform.transform.Find("BlueSeparator").GetComponent<UISprite>();
            var newClr = newColor;
            newClr.a = alpha;
            panelSeparator.color = newClr;
            var titleLabel = childTransform.transform.Find("TitleLabel").GetComponent<UILabel>();
            newClr = newColor;
            newClr.a = alpha;
            titleLabel.color = newClr;
        }

        bool UpdateValue(float value)
        {
            // An empty list pins the value, and therefore the knob, at 0.
            var totalValue = ScaleBar.Count == 0 ? 0 : ScaleBar.Last().Value;
            var newValue = Mathf.Clamp(value, 0f, totalValue);
            var valueChanged = Mathf.Abs(newValue - _value) > 0.00001f;
            // update crutial value
            _value = newValue;
            // find inner value
            int minInner = 0, maxInner = 0, innerIndex = 0;
            // With marks in ascending order, this finds the first mark at or above _value and the
            // segment that ends there.
            for (int i = 0; i < ScaleBar.Count; i++)
            {
                var data = ScaleBar[i];
                if (_value <= data.Value)
                {
                    minInner = i != 0 ? ScaleBar[i - 1].Value : data.Value;
                    maxInner = data.Value;
                    innerIndex = i != 0 ? i - 1 : 0;
                    break;
                }
            }
            // update inner value
            _innerValue = innerIndex == 0 ? 0f : (float)innerIndex / (ScaleBar.Count - 1);
            // The position is the whole segments before this one, each 1/(Count-1) of the bar,
            // plus the fraction through the current one. For example, marks 0,10,50,100 and _value
            // 30 give segment 10..50, so 1/3 + (1/3)*(20/40) = 0.5. At a segment's lower bound the
            // fraction is skipped, which also avoids 0/0 when the value equals the first mark.
            _innerValue += Math.Abs(_value - minInner) < 0.0001f
                ? 0f : (1f / (ScaleBar.Count - 1)) * ((_value - minInner) / (maxInner - minInner));
            return valueChanged;
        }
    }
}
