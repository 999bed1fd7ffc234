using System;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.Views.Base.Common.Cameras;
using Assets.Views.Common.Binding.Core;
using UnityEngine;

namespace Assets.Views.Base.Common.Binding
{
    [Obsolete]
    [AddComponentMenu("Braredex/Bindings/Disable camera zoom binding")]
    [Serializable]
    public class CameraZoomDisableBinding : NguiBinding
    {
        public enum ComparatorType
        {
            Boolean,
            Equal,
            Less,
            Greater
        }

        public ComparatorType Type;
        public ZoomCamera CameraZoomerScript;
        public string CompareWith;

        private Property _property;

        protected override void Bind()
        {
            if (Path.Empty)
                return;

            _property = FindProperty(Path);
            if (_property != null)
                _property.OnChange += OnChange;
        }

        protected override void Unbind()
        {
            if (_property != null)
                _property.OnChange -= OnChange;
        }

        /// <summary>
        /// Switches the zoom script on or off by comparing the property with CompareWith.
        /// </summary>
        protected override void OnChange()
        {
            if (CameraZoomerScript == null)
                return;
            switch (Type)
            {
                case ComparatorType.Boolean:
                    // A property that is not bool disables zoom.
                    CameraZoomerScript.enabled = _property.GetNestedType() == typeof (Boolean) &&
                                                 ((Boolean) _property.GetRawValue());
                    break;
                case ComparatorType.Equal:
                    CameraZoomerScript.enabled = string.Equals(_property.GetRawValue().ToString(), CompareWith);
                    break;
                case ComparatorType.Greater:
                    // Greater and Less compare as numbers when both sides parse, else as ordinal strings.
                    CameraZoomerScript.enabled = ZoomCamera.CompareValue(_property.GetRawValue(), CompareWith) > 0;
                    break;
                case ComparatorType.Less:
                    CameraZoomerScript.enabled = ZoomCamera.CompareValue(_property.GetRawValue(), CompareWith) < 0;
                    break;
            }
            base.OnChange();
        }
    }
}
