/*
 * Runs a UILabel as a countdown or count-up clock. Setting TimeInSeconds fixes a reference
 * instant. Each Update then measures the span between that instant and DateTime.Now, formats it
 * through DateFormatHelper's reused buffers and the localized Format, and recolors through an
 * optional TDRColorsPreset. A Decrement timer that passes its reference shows the done text,
 * switches color, fires TimeoutCallback once and stops updating until TimeInSeconds is set again.
 */
using System;
using Assets.Model.Base.Common.Misc;
using Assets.Views.Common.Binding.Utils;
using Assets.Views.Common.Buttons;
using Assets.ViewModel.Base.Common;
using UnityEngine;

namespace Assets.Views.Base.Controls
{
    public class Timer : MonoBehaviour
    {
        #region Members
        public enum TimerType
        {
            Decrement = 0,
            Increment = 1,
        }

        public ColorType TimerColor = ColorType.BlueLabel;
        public ColorType DoneLabelColor = ColorType.UraniumLabel;
        public bool SimulateTime = true;
        
        /// <summary>
        /// For Decrement this is the moment the countdown reaches zero; for Increment it is the
        /// moment counting started. Until TimeInSeconds is set it holds the default DateTime, so a
        /// Decrement timer finishes on its first frame.
        /// </summary>
        private DateTime _etalonTime;
        private UILabel _label;
        private bool _isDone;
        private TDRColorsPreset _colorPreset;
        public string DoneStringKey;
        public bool ShowMilliseconds;
        public TimerType Direction;

        public DateFormatHelper.TimeFormat TimeFormat = DateFormatHelper.TimeFormat.All;
        public string Format = "{0}";
        private DateFormatHelper.AllocatedTimeData _timeData;
        private DateFormatHelper.FormatterData _formatterData;
        public Action TimeoutCallback;

        public bool DontShow = false;
        #endregion

        public double TimeInSeconds
        {
            set
            {
                // Increment negates the offset so the reference lies in the past; for example, 90
                // gives a clock that already shows 90 seconds and counts up.
                _etalonTime = System.DateTime.Now + System.TimeSpan.FromSeconds(Direction == TimerType.Decrement ? value : value * -1);
                _isDone = false;
            }
        }

        protected virtual string LocalizedFormat
        {
            get
            {
                return NguiUtils.LocalizeFormat(Format);
            }
        }

        public void Start()
        {
            _label = GetComponent<UILabel>();
            _label.ForceUpdate = true;
            _label.ShouldWrapText = false;
            _colorPreset = GetComponent<TDRColorsPreset>();
            _timeData = new DateFormatHelper.AllocatedTimeData();
            _formatterData = new DateFormatHelper.FormatterData();
        }

        public void Update()
        {
            // A null label means Start has not run yet. Once done, nothing changes until
            // TimeInSeconds clears _isDone.
            if (_label == null || _isDone)
            {
                return;
            }
			
			if( DontShow )
			{
			    _label.text = string.Empty;
			    _isDone = true;
			    return;
			}

            // use DateTime.Now for precision time calculation
            var colorType = TimerColor;
            var currentTime = DateTime.Now;
            // time is out
            if (_etalonTime < currentTime && Direction == TimerType.Decrement)
            {
                _label.text = string.IsNullOrEmpty(DoneStringKey) ? string.Empty : Localization.Get(DoneStringKey);
                colorType = DoneLabelColor;
                _isDone = true;
            }
            else
            {
                _formatterData.Time = GetTimeValue(currentTime);
                _formatterData.Format = TimeFormat;
                _formatterData.ShowMilliseconds = ShowMilliseconds;
                
                var timeText = DateFormatHelper.GetDateTimeStringPreAllocated(_timeData, _formatterData);
                if (timeText != null)
                {
                    // An empty format shows the bare time string.
                    var format = LocalizedFormat;
                    _label.text = string.IsNullOrEmpty(format) ? timeText : string.Format(format, timeText);
                }
            }

            if (_colorPreset != null)
            {
                _colorPreset.SetColor(colorType);
            }

            // This runs on the same frame that _isDone is set, and the early return at the top
            // keeps it from firing again. Increment timers never finish.
            if (TimeoutCallback != null && Direction == TimerType.Decrement && _isDone)
            {
                TimeoutCallback();
            }
        }

        TimeSpan GetTimeValue(DateTime currentTime)
        {
            // Example: TimeInSeconds = 90 in Decrement, read 30 seconds later, yields 60 seconds
            // remaining.
            return Direction == TimerType.Decrement ? _etalonTime - currentTime : currentTime - _etalonTime;
        }
    }
}
