/*
 * Base for helpers that turn view-model properties into typed getters and setters; the generic
 * layer supplies the shared matching rules that derived helpers try type by type.
 */
using System;
using Assets.ViewModel.Base.Common.Contextes.Core;

namespace Assets.Views.Common.Binding.Core.Helpers
{
    public abstract class PropertiesHelper
    {
        public abstract bool UpdateGetter(Property p);
        public abstract bool UpdateSetter(Property p);

        /// <summary>
        /// Unlike TryCreateGetter, a NotFoundProperty is converted to T whatever its declared type;
        /// other properties must have exactly T as their value type.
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

    public abstract class PropertiesHelper<T> : PropertiesHelper
    {
        public abstract T GetValue();
        public abstract void SetValue(T val);
       
        protected static bool TryCreateGetter<TParam>(Property p, out Func<TParam> getter)
        {
            if (p != null && p.GetNestedType() == typeof (TParam))
            {
                var notFoundProperty = p as NotFoundProperty;
                var pT = (notFoundProperty == null ? p as Property<TParam> : notFoundProperty.Convert<TParam>());
                if (pT != null)
                {
                    // The getter reads Value on every call, so later changes to the property are
                    // seen without rebinding.
                    getter = () => pT.Value;
                    return true;
                }
            }
            getter = null;
            return false;
        }

        protected static bool TryCreateSetter<TParam>(Property p, out Action<TParam> setter)
        {
            // Matching needs the exact type, so a subclass-typed property does not match a base
            // type. A NotFoundProperty never gets a setter, so a missing property can be read
            // after conversion but not written.
            if (p != null && !(p is NotFoundProperty) && p.GetNestedType() == typeof (TParam))
            {
                var pT = p as Property<TParam>;
                if (pT != null)
                {
                    setter = (val) => pT.Set(val);
                    return true;
                }
            }
            setter = null;
            return false;
        }
    }
}
