using System;
using UnityEngine;

namespace Assets.Views.Base.Controls.DateTimeSelector
{
    /// <summary>
    /// A time picker made of several wheels (days, hours, minutes); it keeps the time chosen on
    /// them within the limit it was set up with.
    /// </summary>
    public class DateTimeCompoundPicker : MonoBehaviour
    {
        private TimeSpan _selectedDateTime;
        private int _maxMinutes = int.MaxValue;

        /// <summary>
        /// Set by the wheels; a time below zero or above the limit is brought within them.
        /// </summary>
        public TimeSpan SelectedDateTime
        {
            get { return _selectedDateTime; }
            set
            {
                var max = TimeSpan.FromMinutes(_maxMinutes);
                _selectedDateTime = value < TimeSpan.Zero ? TimeSpan.Zero : value > max ? max : value;
            }
        }

        /// <summary>
        /// Sets the upper limit, in minutes, and brings the chosen time within it.
        /// </summary>
        public void Setup(int maxMinutes)
        {
            _maxMinutes = maxMinutes;
            SelectedDateTime = _selectedDateTime;
        }
    }
}
