using System.Globalization;
using Assets.Model.Base.Common.Localization;

namespace Assets.ViewModel.Base.Common.Contextes.Core
{
    public class StringProperty : Property<string>
    {
        private string _localizationKey;

        public StringProperty()
        {
        }

        public StringProperty(string value) : base(value) { }

        public override bool IsValueDifferent(string value)
        {
            // Ordinal comparison; null and the empty string count as different.
            return Value != value;
        }

        public override bool Set(string value)
        {
            // A plain Set forgets the localization key, so a later SetLocalizedValue with that key
            // localizes again.
            _localizationKey = null;
            return base.Set(value);
        }

        public bool SetLocalizedValue(string key)
        {
            // The same key is not looked up twice. The key is stored after Set, because Set clears
            // it.
            if (key == _localizationKey)
                return false;

            var value = Localizer.Instance.Localize(key);
            var res = Set(value);
            _localizationKey = key;

            return res;
        }

        public bool Set(int value)
        {
            // Invariant culture, so the text does not depend on the device locale; for example,
            // 1.5 is always "1.5".
            return Set(value.ToString(CultureInfo.InvariantCulture));
        }

        public bool Set(long value)
        {
            return Set(value.ToString(CultureInfo.InvariantCulture));
        }

        public bool Set(double value)
        {
            return Set(value.ToString(CultureInfo.InvariantCulture));
        }
    }
}
