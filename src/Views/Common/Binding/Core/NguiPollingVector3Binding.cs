using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.Views.Common.Binding.Core.Helpers;
using UnityEngine;

namespace Assets.Views.Common.Binding.Core
{
    /// <summary>
    /// Keeps a vector of the view and a property in step both ways: the property's changes are set
    /// on the view, and the view is polled every frame for changes to write back.
    /// </summary>
    public abstract class NguiPollingVector3Binding : NguiBinding
    {
        private readonly Vector3PropertyHelper _helper = new Vector3PropertyHelper();
        private Property _property;
        private Vector3 _lastValue;

        protected override void Bind()
        {
            _property = FindProperty(Path);
            if (_property == null)
            {
                return;
            }
            _helper.UpdateGetter(_property);
            _helper.UpdateSetter(_property);
            _property.OnChange += OnChange;
        }

        protected override void Unbind()
        {
            Unsubscribe(ref _property);
        }

        protected override void OnChange()
        {
            if (_property != null)
            {
                _lastValue = _helper.GetValue();
                SetValue(_lastValue);
            }
            base.OnChange();
        }

        protected void Update()
        {
            if (_property == null)
            {
                return;
            }
            var value = GetValue();
            if (value != _lastValue)
            {
                _lastValue = value;
                _helper.SetValue(value);
            }
        }

        protected abstract Vector3 GetValue();

        protected abstract void SetValue(Vector3 value);
    }
}
