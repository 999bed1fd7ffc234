/*
 * Drives a TDRColorsPreset on the same object from a view-model property at Path by picking a
 * ColorType from the Colors list. Bind tries an int property, then a bool, then a string, and
 * subscribes OnChange to the first one found. On each change, the value's nested type chooses the
 * lookup: strings and ints search Colors for a matching PropertyValue, while a bool uses entry 0
 * for false and entry 1 for true. A value with no matching entry, or a type other than these
 * three, falls back to entry 0.
 */
using System;
using System.Collections.Generic;
using Assets.Views.Common.Binding.Core;
using Assets.Views.Common.Buttons;
using Assets.ViewModel.Base.Common;
using UnityEngine;

namespace Assets.Views.Base.Common.Buttons
{
    public class TDRColorsPresetBinding:NguiBinding
    {
        public List<ColorData> Colors;

        private Assets.ViewModel.Base.Common.Contextes.Core.Property _currentValue;

        /// <summary>
        /// OnAwake only warns when this is missing, so it may stay null; OnChange then returns
        /// without doing anything.
        /// </summary>
        private TDRColorsPreset _presetComponent;
        
        protected override void OnAwake()
        {
            _presetComponent = GetComponent<TDRColorsPreset>();

            if(_presetComponent == null)
            {
                Debug.LogWarning("TDRColorsPresetBinding: TDRColorsPreset is not found in current GameObject");
            }
        }

        protected override void Bind()
        {
            // The first type whose property exists at Path is kept, so an int property is
            // preferred over a bool or string one.
            _currentValue = this.FindProperty<int>(Path);
            if(_currentValue == null)
            {
                _currentValue = this.FindProperty<bool>(Path);
            }
            if(_currentValue == null)
            {
                _currentValue = this.FindProperty<string>(Path);
            }
            if (_currentValue != null)
            {
                _currentValue.OnChange += OnChange;
            }
        }

        protected override void Unbind()
        {
            if (_currentValue != null)
            {
                _currentValue.OnChange -= OnChange;
                _currentValue = null;
            }
        }

        protected override void OnChange()
        {
            if(_currentValue == null || _presetComponent == null)
            {
                return;
            }
            if(Colors == null || Colors.Count == 0)
            {
                Debug.LogWarning(string.Format("There are no colors set for {0} path.", Path));
                return;
            }

            Type type = _currentValue.GetNestedType();
            object rawValue = _currentValue.GetRawValue();
            int indexOfColor = 0;
            if (type == typeof(string))
            {
                indexOfColor = SearchIndexFor<string>(rawValue, Colors, StringComparer);
            }
            else if (type == typeof(int))
            {
                indexOfColor = SearchIndexFor<int>(rawValue, Colors, IntComparator);
            }
            else if (type == typeof(bool))
            {
                // With fewer than two entries, true has no slot, so the warning is logged and
                // indexOfColor stays 0.
                if (Colors.Count < 2)
                {
                    Debug.LogWarning("TDRColorsPresetBinding: Property value is not found in the Colors List");
                }
                else
                {
                    indexOfColor = (bool)rawValue ? 1 : 0;
                }
            }
            _presetComponent.SetColor(Colors[indexOfColor].Color);
            base.OnChange();
        }
        
        /// <summary>
        /// Entries are stored as strings, so an int property matches an entry such as "3" when the
        /// value is 3. Convert.ToInt32 returns 0 for a null entry and throws on text that is not a
        /// number.
        /// </summary>
        private static bool IntComparator(int value, ColorData colorData)
        {
            return value == Convert.ToInt32(colorData.PropertyValue);
        }
        
        private static bool StringComparer(string value, ColorData colorData)
        {
            // String matching is exact and case-sensitive; a null property value matches only a null entry.
            return string.Equals(value, colorData.PropertyValue);
        }

        /// <summary>
        /// Casts rawValue to T once, so the caller must pass the T that matches the property's
        /// nested type. Returns the first matching index, or 0 with a warning.
        /// </summary>
        private int SearchIndexFor<T>(object rawValue, List<ColorData> colors, Func<T,ColorData, bool> comparer)
        {
            T value = (T) rawValue;
            for (int i = 0; i < colors.Count; i++)
            {
                if (comparer(value, colors[i]))
                {
                    return i;
                }
            }
            Debug.LogWarning("TDRColorsPresetBinding: Property value is not found in the Colors List");
            return 0;
        }
        
        [Serializable]
        public struct ColorData
        {
            public string PropertyValue;
            public ColorType Color;
        }
    }

}
