/*
 * Connects a TwoWaySlider's lower and upper values, and optionally its scales list, to view-model
 * properties located by path. Bind looks up the properties and wraps each numeric one in a
 * NumericPropertiesHelper. It subscribes to their change events and pushes their current values
 * into the slider at once. Unbind unsubscribes and clears the property references. The slider's
 * own change events, hooked in OnAwake, write slider values back through the helpers, so data
 * flows both ways. Every handler dereferences the slider reference that OnAwake stores.
 */
using System.Collections.Generic;

using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.Views.Base.Common.Binding.Core;
using Assets.Views.Base.TDR;
using Assets.Views.Common.Binding.Core.Helpers;
using UnityEngine;

namespace Assets.Views.Base.Common.Binding.Geometry
{
    [AddComponentMenu("NGUI/NData/Two Way Slider Binding")]
    [RequireComponent(typeof(TwoWaySlider))]
    public class NguiTwoWaySliderBinding : NguiBaseBinding
    {
        public BindingPath LowerPath;
        public BindingPath UpperPath;
        public BindingPath ScalesPath;
        /// <summary>
        /// This is null when no property was found for the path, or after Unbind.
        /// </summary>
        private Property _lowerProperty;
        private Property _upperProperty;
        private Property<List<int>> _scalesProperty;
        /// <summary>
        /// The helpers read and write the bound property's value through GetValue and SetValue.
        /// Bind creates one only when the matching property exists, and Unbind does not clear them.
        /// </summary>
        private NumericPropertiesHelper _lowerHelper;
        private NumericPropertiesHelper _upperHelper;
        private TwoWaySlider _twoWaySliderReceiver;

        protected override void OnAwake()
        {
            base.OnAwake();

            _twoWaySliderReceiver = gameObject.GetComponent<TwoWaySlider>();
            // These delegates carry slider edits back to the properties.
            _twoWaySliderReceiver.OnLowerValueChange.Add(new EventDelegate(OnLowerChange));
            _twoWaySliderReceiver.OnUpperValueChange.Add(new EventDelegate(OnUpperChanged));
        }

        protected override void RegisterPaths()
        {
            RegisterNotEmptyPath(LowerPath);
            RegisterNotEmptyPath(UpperPath);
            RegisterNotEmptyPath(ScalesPath);
        }

        protected override void Unbind()
        {
            if (_lowerProperty != null)
            {
                _lowerProperty.OnChange -= OnLowerPropertyChange;
                _lowerProperty = null;
            }

            if (_upperProperty != null)
            {
                _upperProperty.OnChange -= OnUpperPropertyChagne;
                _upperProperty = null;
            }

            if (_scalesProperty != null)
            {
                _scalesProperty.OnChange -= this.OnScalesCountPropertyChagne;
                _scalesProperty = null;
            }
        }

        protected override void Bind()
        {
            _lowerProperty = FindProperty(LowerPath);
            _upperProperty = FindProperty(UpperPath);
            // The scales path is optional and is checked before lookup. The lower and upper
            // lookups are simply tested for null below.
            if (ScalesPath != null && !ScalesPath.Empty)
            {
                _scalesProperty = this.FindProperty<List<int>>(ScalesPath);
            }

            if (_lowerProperty != null)
            {
                _lowerHelper = new NumericPropertiesHelper();
                _lowerHelper.UpdateGetter(_lowerProperty);
                _lowerHelper.UpdateSetter(_lowerProperty);
                _lowerProperty.OnChange += OnLowerPropertyChange;
                // The immediate call copies the property's current value into the slider instead
                // of waiting for its first change.
                OnLowerPropertyChange();
            }

            if (_upperProperty != null)
            {
                _upperHelper = new NumericPropertiesHelper();
                _upperHelper.UpdateGetter(_upperProperty);
                _upperHelper.UpdateSetter(_upperProperty);
                _upperProperty.OnChange += OnUpperPropertyChagne;
                // This does the same for the upper value, so the slider shows both ends as soon as
                // binding completes.
                OnUpperPropertyChagne();
            }

            if (_scalesProperty != null)
            {
                _scalesProperty.OnChange += this.OnScalesCountPropertyChagne;
                // The scales list is applied at once, like the numeric values.
                OnScalesCountPropertyChagne();
            }
        }

        protected void OnLowerChange()
        {
            if (_lowerHelper != null)
            {
                // The slider-to-property direction is a no-op when no lower property was bound.
                _lowerHelper.SetValue(_twoWaySliderReceiver.LowerValue);
            }
        }

        protected void OnUpperChanged()
        {
            if (_upperHelper != null)
            {
                _upperHelper.SetValue(_twoWaySliderReceiver.UpperValue);
            }
        }

        protected void OnLowerPropertyChange()
        {
            if (_lowerHelper != null)
            {
                // The property-to-slider direction converts the helper's value to the slider's
                // float.
                _twoWaySliderReceiver.LowerValue = (float)_lowerHelper.GetValue();
            }
        }

        protected void OnUpperPropertyChagne()
        {
            if (_upperHelper != null)
            {
                _twoWaySliderReceiver.UpperValue = (float)_upperHelper.GetValue();
            }
        }

        protected void OnScalesCountPropertyChagne()
        {
            if (_scalesProperty != null)
            {
                // The slider's scales are replaced with the property's current list each time it
                // changes.
                _twoWaySliderReceiver.Scales = _scalesProperty.Value;
            }
        }
    }
}
