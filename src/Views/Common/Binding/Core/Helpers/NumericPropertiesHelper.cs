using System;
using Assets.ViewModel.Base.Common.Contextes.Core;

namespace Assets.Views.Common.Binding.Core.Helpers
{
    /// <summary>
    /// Adapts a property of any built-in numeric type or enum to double, so one view can bind to
    /// int, float, long and so on.
    /// </summary>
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
        /// Tries the exact double type first, then each other numeric type in a fixed order; the
        /// first match wins. Returns false and leaves no getter when nothing matches.
        /// </summary>
        public override bool UpdateGetter(Property p)
        {
            _getter = null;
            if (TryCreateGetter(p, out _getter))
                return true;
            
            Func<float> res;
            if (TryCreateGetter(p, out res))
            {
                _getter = () => res();
                return true;
            }

            Func<int> res1;
            if (TryCreateGetter(p, out res1))
            {
                _getter = () => res1();
                return true;
            }

            // Enums are read through the raw value and cast to int, so an enum with a non-int
            // underlying type would fail at the cast.
            if (p.GetNestedType().IsEnum)
            {
                _getter = () => (int)p.GetRawValue();
                return true;
            }

            Func<long> res2;
            if (TryCreateGetter(p, out res2))
            {
                _getter = () => res2();
                return true;
            }

            Func<ulong> res3;
            if (TryCreateGetter(p, out res3))
            {
                _getter = () => res3();
                return true;
            }

            Func<uint> res4;
            if (TryCreateGetter(p, out res4))
            {
                _getter = () => res4();
                return true;
            }

            Func<short> res5;
            if (TryCreateGetter(p, out res5))
            {
                _getter = () => res5();
                return true;
            }

            Func<ushort> res6;
            if (TryCreateGetter(p, out res6))
            {
                _getter = () => res6();
                return true;
            }

            Func<sbyte> res7;
            if (TryCreateGetter(p, out res7))
            {
                _getter = () => res7();
                return true;
            }

            Func<byte> res8;
            if (TryCreateGetter(p, out res8))
            {
                _getter = () => res8();
                return true;
            }

            return false;
        }

        /// <summary>
        /// A missing or not-found property clears the setter, since writing to a placeholder has no
        /// target.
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

            Action<int> res;
            if (TryCreateSetter(p, out res))
            {
                // Rounds rather than truncates, so 2.6 is written as 3 and -2.5 as -2 (Math.Round
                // rounds halves to even).
                _setter = (d) => res((int)Math.Round(d));
                return true;
            }

            Action<float> res1;
            if (TryCreateSetter(p, out res1))
            {
                _setter = (d) => res1((float)d);
                return true;
            }

            _setter = null;
            return false;
        }
    }
}
