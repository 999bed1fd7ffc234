/*
 * Exposes any bound property as text and writes back only to string properties.
 */
using System;
using Assets.ViewModel.Base.Common.Contextes.Core;

namespace Assets.Views.Common.Binding.Core.Helpers
{
    public class TextPropertiesHelper: PropertiesHelper<string>
    {
        private Func<string> _getter;
        private Action<string> _setter;

        public override bool UpdateGetter(Property p)
        {
            if (p == null)
            {
                _getter = null;
                return false;
            }

            // Any property type is accepted: the raw value is converted with ToString on each
            // read, and a null value reads as null.
            _getter = () =>
                          {
                              var raw = p.GetRawValue();
                              return raw == null ? null : raw.ToString();
                          };
            return true;
        }

        public override bool UpdateSetter(Property p)
        {
            // Only a property whose value type is exactly string gets a setter.
            return TryCreateSetter(p, out _setter);
        }

        public override string GetValue()
        {
            return _getter != null ? _getter() : null;
        }

        public override void SetValue(string val)
        {
            if (_setter != null) _setter(val);
        }
    }
}
