using System;
using UnityEngine;

namespace Assets.ViewModel.Base.Common.Contextes.Core
{
    /// <summary>
    /// Holds one context and passes its own enable and disable on to it.
    /// </summary>
    public class VariableContext<T> : VariableContext where T : class, IContext
    {
        private bool _enabled;
        private T _value;

        public VariableContext(T value)
        {
            _value = value;
        }

        public VariableContext(T value, VariableContextChangeDelegate onChange) : this(value)
        {
            OnChange += onChange;
        }

        public sealed override IContext BaseValue
        {
            get { return _value; }
        }

        public T Value
        {
            get { return _value; }
        }

        public override bool Enabled
        {
            get { return _enabled; }
        }

        protected sealed override void EnableImpl()
        {
            if (_enabled)
                return;

            _enabled = true;
            if(_value != null)
                _value.Enable();
        }

        protected sealed override void DisableImpl()
        {
            if (!_enabled)
                return;

            _enabled = false;
            if (_value != null)
                _value.Disable();
        }

        public void SetValue(T value)
        {
            // Assigning the same instance does nothing and notifies no one.
            if (ReferenceEquals(_value, value))
                return;

            // Bindings are taken before the swap and updated only after OnChange has run.
            var bindings = GetDependenciesAndCleanup();

            // The value is disabled and enabled only while this wrapper is enabled, so a disabled
            // wrapper never enables its value. Null is allowed.
            if (_enabled && _value != null)
                _value.Disable();

            _value = value;

            if (_enabled && _value != null)
                _value.Enable();

            InvokeOnChange();

            foreach (var binding in bindings)
            {
                // The Unity equality check skips destroyed bindings, and the as-cast also skips
                // bindings that are not Unity objects.
                if (binding != null && binding as UnityEngine.Object != null)
                {
                    binding.UpdateContext();
                }
            }
        }
    }
}
