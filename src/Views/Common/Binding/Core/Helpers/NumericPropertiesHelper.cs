/*
 * Reads a numeric view-model property as a double and writes doubles back, choosing a conversion
 * from the property's exact value type each time a property is bound.
 */
using System;
using Assets.ViewModel.Base.Common.Contextes.Core;

namespace Assets.Views.Common.Binding.Core.Helpers
{
    public class NumericPropertiesHelper: PropertiesHelper<double>
    {
        private Func<double> _getter;
        private Action<double> _setter;

        public override double GetValue()
        {
            return _getter != null ? _getter() : 0;
        }

        public override void SetValue(double val)
        {
            if (_setter != null) _setter(val);
        }

        /// <summary>
        /// Tries exact value types in order: double, float, int, enum, then the wider and smaller
        /// integer types. A match wraps the typed getter so each read converts to double; a
        /// property of any other type leaves no getter, and GetValue returns 0.
        /// </summary>
        public override bool UpdateGetter(Property p)
        {
            // Cleared first, so a failed match never leaves the getter of a previously bound
            // property.
            _getter = null;
            if (TryCreateGetter(p, out _getter))
                return true;
            
            Func<float> floatGetter;
            if (TryCreateGetter(p, out floatGetter))
            {
                _getter = () => floatGetter();
                return true;
            }

            Func<int> intGetter;
            if (TryCreateGetter(p, out intGetter))
            {
                _getter = () => intGetter();
                return true;
            }

            if (p.GetNestedType().IsEnum)
            {
                // Unboxes the raw enum value as int, which the runtime accepts for enums whose
                // underlying type is int.
                _getter = () => (int)p.GetRawValue();
                return true;
            }

            Func<long> longGetter;
            if (TryCreateGetter(p, out longGetter))
            {
                _getter = () => longGetter();
                return true;
            }

            Func<ulong> ulongGetter;
            if (TryCreateGetter(p, out ulongGetter))
            {
                _getter = () => ulongGetter();
                return true;
            }

            Func<uint> uintGetter;
            if (TryCreateGetter(p, out uintGetter))
            {
                _getter = () => uintGetter();
                return true;
            }

            Func<short> shortGetter;
            if (TryCreateGetter(p, out shortGetter))
            {
                _getter = () => shortGetter();
                return true;
            }

            Func<ushort> ushortGetter;
            if (TryCreateGetter(p, out ushortGetter))
            {
                _getter = () => ushortGetter();
                return true;
            }

            Func<sbyte> sbyteGetter;
            if (TryCreateGetter(p, out sbyteGetter))
            {
                _getter = () => sbyteGetter();
                return true;
            }

            Func<byte> byteGetter;
            if (TryCreateGetter(p, out byteGetter))
            {
                _getter = () => byteGetter();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Writing is supported only for double, int and float properties; a missing property or
        /// any other type, such as long, leaves no setter, and SetValue does nothing.
        /// </summary>
        public override bool UpdateSetter(Property p)
        {
            if (p == null || p is NotFoundProperty)
            {
                _setter = null;
                return false;
            }

            if (TryCreateSetter(p, out _setter))
                return true;

            Action<int> intSetter;
            if (TryCreateSetter(p, out intSetter))
            {
                // Math.Round rounds halves to even by default, so 2.5 writes 2 and 3.5 writes 4.
                _setter = (d) => intSetter((int)Math.Round(d));
                return true;
            }

            Action<float> floatSetter;
            if (TryCreateSetter(p, out floatSetter))
            {
                _setter = (d) => floatSetter((float)d);
                return true;
            }

            _setter = null;
            return false;
        }
    }
}
