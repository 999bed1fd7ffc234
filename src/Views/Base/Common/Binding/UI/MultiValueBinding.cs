/*
 * Base for components that pick one entry of Values from a bound view-model property and pass it
 * to SetNewValue. Bind looks up Path, keeps the property as an int index or, failing that, a bool
 * toggle, and subscribes OnChange to it; Unbind drops both. Subclasses fill Values, typically in
 * OnAwake, before changes arrive. On each change the index is resolved, the chosen value goes to
 * SetNewValue, then BaseOnChange runs.
 */
using System;
using System.Collections.Generic;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.Views.Common.Binding.Core;
using Assets.Views.Common.Binding.Core.Helpers;

namespace Assets.Views.Base.Common.Binding.UI
{
    /// <summary>
    /// Do not use! comparison properties Types (Path: 'int', 'bool')
    /// </summary>
    public abstract class MultiValueBinding<TValue> : NguiBinding
    {
        /// <summary>
        /// Fallback index used when the int property is outside Values; with 3 values, an index of
        /// 5 and OutOfRangeCaseIndex 0, Values[0] is applied. If the fallback is also out of range,
        /// OnChange throws IndexOutOfRangeException.
        /// </summary>
        public int OutOfRangeCaseIndex;

        public List<TValue> Values;

        protected Property<int> IndexProperty;
        protected Property<bool> ToggleProperty;

        protected override void Bind()
        {
            var findedProp = this.FindProperty(this.Path);
            if (findedProp == null)
            {
                return;
            }

            // The int form is tried first, and the bool form only if that fails; if neither
            // matches, nothing is subscribed and changes are ignored.
            if (
                !PropertiesHelper.TryGetProperty(findedProp, out this.IndexProperty) &&
                !PropertiesHelper.TryGetProperty(findedProp, out this.ToggleProperty)
                )
            {
                return;
            }
            findedProp.OnChange += this.OnChange;
        }

        protected override void Unbind()
        {
            this.Unsubscribe(ref this.IndexProperty);
            this.Unsubscribe(ref this.ToggleProperty);
        }

        protected override void OnChange()
        {
            // Returns quietly until Bind has found a usable property and a subclass has supplied
            // Values.
            if ((this.IndexProperty == null && this.ToggleProperty == null) || this.Values == null)
            {
                return;
            }

            int valueIndex;
            if (this.IndexProperty != null)
            {
                valueIndex = this.IndexProperty.Value;
                if (valueIndex < 0 || valueIndex >= this.Values.Count)
                {
                    valueIndex = this.OutOfRangeCaseIndex;
                }

                if (valueIndex < 0 || valueIndex >= this.Values.Count)
                {
                    throw new IndexOutOfRangeException(string.Format("IndexProperty is out of range! [value={0}] [count={1}]", valueIndex, this.Values.Count));
                }
            }
            else if (this.ToggleProperty != null)
            {
                // false picks Values[0] and true picks Values[1], so a bool-driven list needs at
                // least two entries.
                valueIndex = this.ToggleProperty.Value ? 1 : 0;
                if (valueIndex < 0 || valueIndex >= 2)
                {
                    valueIndex = 1;
                }
                if (valueIndex < 0 || valueIndex >= 2)
                {
                    throw new IndexOutOfRangeException(string.Format("ToggleProperty is out of range! [value={0}] [count={1}]", valueIndex, this.Values.Count));
                }
            }
            else
            {
                throw new NullReferenceException("IndexProperty and ToggleProperty are nulls");
            }

            this.SetNewValue(this.Values[valueIndex]);
            this.BaseOnChange();
        }

        protected abstract void SetNewValue(TValue value);
    }
}
