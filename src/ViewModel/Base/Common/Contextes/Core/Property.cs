using System;
using System.Collections.Generic;

namespace Assets.ViewModel.Base.Common.Contextes.Core
{
    /// <summary>
    /// On each change, fires OnChange and then the registered bindings.
    /// </summary>
    public abstract class Property : IDynamicContext
    {
        private List<IBinding> _dependencies;

        public event NotifyPropertyChanged OnChange;
        public abstract object GetRawValue();
        public abstract Type GetNestedType();
        public abstract void Set(object value);

        protected void OnValueChanged()
        {
            if (OnChange != null)
            {
                OnChange();
            }

            if (_dependencies == null || _dependencies.Count == 0)
                return;

            // Bindings are one-shot: the list is copied and cleared first. A binding must register
            // again to hear the next change, and re-registering during UpdateContext does not run
            // it twice in this pass.
            var deps = _dependencies.ToArray();
            _dependencies.Clear();

            foreach (var binding in deps)
            {
                // A binding whose Unity object was destroyed throws MissingReferenceException; it
                // is ignored so the remaining bindings still update.
                try
                {
                    if (binding != null)
                        binding.UpdateContext();
                }
                catch(UnityEngine.MissingReferenceException)
                {
                }
            }
        }

        public void AddBindingDependency(IBinding binding)
        {
            if (binding == null)
                return;

            if (_dependencies == null)
                _dependencies = new List<IBinding>();

            if (_dependencies.Contains(binding))
                return;

            _dependencies.Add(binding);
        }

        public override string ToString()
        {
            return string.Format("{0}: {1}", GetNestedType(), GetRawValue());
        }
    }

    public abstract class ReadProperty<T> : Property
    {
        public abstract T Value { get; }

        public T ValueOrDefault { get { return Value; } }

        public T Read()
        {
            return Value;
        }

        public static implicit operator T(ReadProperty<T> prop)
        {
            return prop.Value;
        }
    }

    public class Property<T> : ReadProperty<T>
    {
        private bool _changing;
        private T    _value;
        /// <summary>
        /// Evaluated once per closed type T.
        /// </summary>
        private static readonly bool IsValue = typeof(T).IsValueType;

        public Property()
        {
        }

        public Property(T value) : this()
        {
            _value = value;
        }
        
        public override T Value
        {
            get { return _value; }
        }
        
        // ReSharper disable once HeapView.PossibleBoxingAllocation
        public override object GetRawValue()
        {
            return _value;
        }

        public override void Set(object value)
        {
            // The cast throws for an object not of type T, and for null when T is a value type.
            Set((T)value);
        }

        public override Type GetNestedType()
        {
            return typeof(T);
        }

        /// <summary>
        /// A Set made while this one is notifying is ignored and returns false, so the outer value
        /// stands. Returns true only when the value changed.
        /// </summary>
        public virtual bool Set(T value)
        {
            if (_changing)
                return false;

            _changing = true;

            try
            {
                var changed = IsValue
                    ? IsValueDifferent(value)
                    : IsClassDifferent(value);

                if (changed)
                {
                    _value = value;
                    OnValueChanged();
                }

                return changed;
            }
            finally
            {
                _changing = false;
            }
        }

        public virtual bool IsValueDifferent(T value)
        {
            return !_value.Equals(value);
        }

        private bool IsClassDifferent(T value)
        {
            // Static Equals accepts null on either side.
            return !Equals(value, _value);
        }
    }
}
