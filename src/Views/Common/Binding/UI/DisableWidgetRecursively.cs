/*
 * Greys out a widget tree. A true value disables colliders on this object, on Object and on each
 * child widget. It also recolours labels to DisabledLableColor and tweens other widgets to
 * DisabledHsv. A false value restores the saved colours. Original label colours and widget HSV
 * values go into two dictionaries when disabling and are read back when enabling. The parameter is
 * named isDisabled, so a true bound value means disabled.
 */
using System;
using Assets.Views.Common.Animations.Tweens;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Views.Common.Binding.UI
{
    [Serializable]
    [AddComponentMenu("Braredex/Binding/Disable Widget Recursively")]
    [Obsolete]
    public class DisableWidgetRecursively : NguiBooleanBinding
    {
        public GameObject Object;
        public float Duration = 0.1f;
        public Vector3 DisabledHsv = new Vector3(0.0f, 0.0f, 1f);
        public Vector3 EnabledHsv = new Vector3(0, 1, 1);
        public Color DisabledLableColor = new Color(0.0f, 0.0f, 0.0f);

        /// <summary>
        /// Label colours saved when disabling. The dictionary is replaced after every enable pass,
        /// so each restore uses only colours saved since the last enable.
        /// </summary>
        private Dictionary<UILabel, Color> _lableColors = new Dictionary<UILabel, Color>();
        /// <summary>
        /// HSV values saved per widget. Unlike label colours, these entries are kept across enables
        /// and overwritten on the next disable.
        /// </summary>
        private readonly Dictionary<UIWidget, Vector3> _widgetColors = new Dictionary<UIWidget, Vector3>();

        protected override void OnAwake()
        {
            base.OnAwake();
            if (Object == null)
            {
                throw new InvalidOperationException("DisableWidgetRecursively: Widget should be set! (nothing to disable)");
            }
        }

        protected override void ApplyNewValue(bool newValue)
        {
            SetChildrenHsv(newValue);
        }

        private void SetChildrenHsv(bool isDisabled)
        {
            var collider = gameObject.GetComponent<BoxCollider>();
            if (collider != null)
            {
                collider.enabled = !isDisabled;
            }

            SetHsv(Object, isDisabled);

            foreach (var widget in Object.GetComponentsInChildren<UIWidget>())
            {
                // Object was already handled above, so it is skipped here to avoid a second pass
                // over it.
                if (widget.gameObject == Object) continue;
                SetHsv(widget.gameObject, isDisabled);
            }

            if (!isDisabled)
            {
                _lableColors = new Dictionary<UILabel, Color>();
            }
        }

        private void SetHsv(GameObject obj, bool isDisabled)
        {
            var collider = obj.GetComponent<BoxCollider>();
            if (collider != null)
            {
                collider.enabled = !isDisabled;
            }

            var lable = obj.GetComponent<UILabel>();
            if (lable != null)
            {
                if (isDisabled)
                {
                    if (_lableColors.ContainsKey(lable))
                    {
                        _lableColors[lable] = lable.color;
                    }
                    else
                    {
                        _lableColors.Add(lable, lable.color);
                    }
                }
                // On enable, a label with no saved colour is left untouched.
                if ((isDisabled == false) && _lableColors.ContainsKey(lable) == false) return;
                // Black labels are left as they are when disabling.
                if (isDisabled && lable.color == Color.black) return;

                var color = isDisabled ? DisabledLableColor : _lableColors[lable];

                lable.color = color;
                // Labels stop here, so a GameObject with a UILabel never reaches the HSV tween
                // below.
                return;
            }


            var widget = obj.GetComponent<UIWidget>();
            if (widget == null)
            {
                return;
            }

            // HSV is saved only when it differs from DisabledHsv, so a widget already at the
            // disabled HSV keeps any earlier saved value.
            if ((isDisabled) && (widget.Hsv != DisabledHsv))
            {
                if (_widgetColors.ContainsKey(widget))
                {
                    _widgetColors[widget] = widget.Hsv;
                }
                else
                {
                    _widgetColors.Add(widget, widget.Hsv);
                }
            }

            if ((isDisabled == false) && !_widgetColors.ContainsKey(widget)) return;

            // Both directions animate over Duration seconds through TweenHsv rather than setting
            // the HSV at once.
            var hsv = isDisabled ? DisabledHsv : _widgetColors[widget];

            TweenHsv.Begin(obj, Duration, hsv);
        }
    }
}
