/*
 * Matches an untyped Property against a requested value type. On a match it returns the property
 * as Property<T>, or wraps it in getter and setter closures. Matching uses exact equality with
 * GetNestedType, so a subtype does not count. NotFoundProperty instances are converted instead of
 * cast, except when a setter is built.
 */
using System;
using Assets.ViewModel.Base.Common.Contextes.Core;

namespace Assets.Views.Base.Common.Binding2.Core.Helpers
{
    public abstract class PropertiesHelper
    {
        public abstract bool UpdateGetter(Property p);
        public abstract bool UpdateSetter(Property p);

        /// <summary>
        /// Null gives false. A NotFoundProperty is converted to T with no type check. Otherwise the
        /// nested type must equal T exactly, so a string property does not match object.
        /// </summary>
        public static bool TryGetProperty<T>(Property p, out Property<T> result)
        {
            if (p != null)
            {
                var notFoundProperty = p as NotFoundProperty;
                if (notFoundProperty != null)
                {
                    result = notFoundProperty.Convert<T>();
                    return result != null;
                }
                if (p.GetNestedType() == typeof(T))
                {
                    result = p as Property<T>;
                    return result != null;
                }
            }
            result = null;
            return false;
        }
    }
    /// <summary>
    /// Derives from the PropertiesHelper in Assets.Views.Common.Binding.Core.Helpers, not from the
    /// abstract class above.
    /// </summary>
    public abstract class PropertiesHelper<T> : Assets.Views.Common.Binding.Core.Helpers.PropertiesHelper
    {
        public abstract T GetValue();
        public abstract void SetValue(T val);

        /// <summary>
        /// Here the type check runs before the NotFoundProperty conversion, so a NotFoundProperty
        /// must also report TParam. The getter reads prop.Value on every call, so it sees later
        /// changes.
        /// </summary>
        protected static bool TryCreateGetter<TParam>(Property p, out Func<TParam> getter)
        {
            if (p.GetNestedType() == typeof(TParam))
            {
                var notFoundProperty = p as NotFoundProperty;
                var prop = notFoundProperty != null
                    ? notFoundProperty.Convert<TParam>()
                    : p as Property<TParam>;
                if (prop != null)
                {
                    getter = () => prop.Value;
                    return true;
                }
            }
            getter = null;
            return false;
        }
        /// <summary>
        /// NotFoundProperty is rejected, so such a property can get a getter from this class but
        /// never a setter.
        /// </summary>
        protected static bool TryCreateSetter<TParam>(Property p, out Action<TParam> setter)
        {
            if (p != null &&!(p is NotFoundProperty) && p.GetNestedType() == typeof(TParam))
            {
                var prop = p as Property<TParam>;
                if (prop != null)
                {
                    setter = val => prop.Set(val);
                    return true;
                }
            }
            setter = null;
            return false;
        }
    }
}
