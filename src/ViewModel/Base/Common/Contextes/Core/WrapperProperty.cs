using System;

namespace Assets.ViewModel.Base.Common.Contextes.Core
{
    /// <summary>
    /// Read-only view of another property: reads and change notifications come from the inner one.
    /// </summary>
    public class WrapperProperty<T> : Property<T>
    {
        private readonly ReadProperty<T> _inner;

        public WrapperProperty(ReadProperty<T> innerProperty)
        {
            if (innerProperty == null)
            {
                throw new ArgumentNullException("innerProperty");
            }

            _inner = innerProperty;
            // The inner property holds this wrapper through the handler, so the wrapper lives as
            // long as the inner one.
            _inner.OnChange += OnValueChanged;
        }

        public override T Value
        {
            get { return _inner.Value; }
        }

        // ReSharper disable once HeapView.PossibleBoxingAllocation
        public override object GetRawValue()
        {
            return Value;
        }

        public override Type GetNestedType()
        {
            // Reports the runtime type of the current value, which may be a subtype of T, or T
            // when the value is null.
            var value = Value;
            return value == null ? typeof(T) : value.GetType();
        }

        /// <summary>
        /// Writes are refused; the value changes only through the inner property.
        /// </summary>
        public override bool Set(T value)
        {
            return false;
        }
    }
}
