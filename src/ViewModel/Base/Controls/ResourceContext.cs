/*
 * Shows one resource amount as a formatted string, with a visibility flag and an enough/not-enough
 * flag. SetValue stores the amount and updates all three properties, and setting IsHideEmpty later
 * re-evaluates visibility.
 */
namespace Assets.ViewModel.Base.Controls {
    using System.Globalization;
    using Common.Contextes;
    using Common.Contextes.Core;

    public class ResourceContext : SimpleContext {
        private double _value;
        private string _postValue;
        private bool _isHideEmpty = true;
        private string _format = "{0}{1}";
       
        public readonly StringProperty Value = new StringProperty();

        public readonly BoolProperty Visibility = new BoolProperty();

        public readonly BoolProperty IsEnough = new BoolProperty();

        public ResourceContext(bool isHideEmpty = true) {
            this._isHideEmpty = isHideEmpty;
        }

        public bool IsHideEmpty {
            get { return this._isHideEmpty; }
            set {
                this._isHideEmpty = value;

                this.UpdateVisability();
            }
        }

        public string Format {
            // A null or empty format falls back to "{0}{1}", where {0} is the amount and {1} the
            // suffix. Changing Format does not re-render Value until the next SetValue.
            get { return string.IsNullOrEmpty(this._format) ? "{0}{1}" : this._format; }
            set { this._format = value; }
        }

        public bool IsVisible {
            // The amount is truncated toward zero before the comparison, so 0.9 counts as empty
            // and is hidden while IsHideEmpty is true.
            get { return !this.IsHideEmpty || ((int) this._value >= 1); }
        }

        public void SetValue(double value, bool isEnough = true, string postValue = "", bool needFormat = false) {
            this._value = value;
            this._postValue = postValue ?? string.Empty;

            // For example, 12.9 with the suffix "k" gives "12k", with the digits written in the
            // invariant culture.
            this.Value.Set(
                string.Format(this.Format, ((int) this._value).ToString(CultureInfo.InvariantCulture), this._postValue));

            this.UpdateVisability();
            this.CheckIfIsMissing(isEnough);
        }

        private void CheckIfIsMissing(bool isEnough) {
            this.IsEnough.Set(isEnough);
        }

        private void UpdateVisability() {
            this.Visibility.Set(this.IsVisible);
        }
    }
}
