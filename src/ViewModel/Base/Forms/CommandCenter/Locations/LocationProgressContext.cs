/*
 * Keeps bindable text, progress and availability properties for one mine location's resource
 * collection in step with the user's location data. Set(user, location) works out a collection
 * state and fills every property at once. After that, normalized ticks refresh the properties, but
 * only while a location or a location note is set. For a location, each tick refreshes the timers
 * and amounts, and it also turns the ticks off once the buffer is full or the mine's stop time has
 * run out. For a note, each tick refreshes only the stop time.
 */
using System;
using System.Reflection;
using Assets.Model.Base;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Common.Logging;
using Assets.Model.Base.Common.Misc;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Locations;
using Assets.Model.Base.Gameplay.Locations.Notes;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;

namespace Assets.ViewModel.Base.Forms.CommandCenter.Locations
{
    public class LocationProgressContext : RefreshableContext
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public readonly StringProperty AvailableResources = new StringProperty();
        public readonly FloatProperty Progress = new FloatProperty();
        public readonly StringProperty MaxCollectionTime = new StringProperty();
        public readonly StringProperty NextCollectionTime = new StringProperty();
        public readonly BoolProperty AvailableToCollect = new BoolProperty();
        public readonly StringProperty StopTime = new StringProperty();

        private bool _stopCollection;
        private Location _location;
        private LocationNote _locationNote;
        /// <summary>
        /// Written by UpdateState and read by FullUpdate, so the state must be computed before
        /// FullUpdate runs.
        /// </summary>
        private State _state;

        #region Initialization

        /// <summary>
        /// UpdateState runs first because FullUpdate switches on the state it leaves in _state.
        /// </summary>
        public void Set(UserReadContext user, Location location)
        {
            _location = location;
            UpdateState(user, location);
            FullUpdate(user, location);
        }

        /// <summary>
        /// Only stores the note, so no property changes until a refresh runs, and then only
        /// StopTime is filled from it.
        /// </summary>
        public void Set(LocationNote locationNote)
        {
            _locationNote = locationNote;
        }

        protected override void Subscribe(UserReadContext user)
        {
            // do not subscribe if has no locationData
            if (_location != null || _locationNote != null)
            {
                Subscriber.EnableOnNormalized(user);
            }
        }

        protected override void RefreshOnNormalized(UserReadContext user)
        {
            TimeSpan? stopTimeSpan = null;

            if (_location != null)
            {
                stopTimeSpan = user.Locations.GetLeftMineStopTime(_location);
                // A full buffer, or a stop time with no hours, minutes or seconds left, is a final
                // state. The state is recomputed once and the per-tick subscription is turned off.
                if (user.Locations.CheckLastMaxCollectionTime(_location) || !CheckDuration(stopTimeSpan))
                {
                    UpdateState(user, _location);
                    FullUpdate(user, _location);
                    Subscriber.DisableOnNormalized();
                }
                SimpleUpdate(user, _location);
            }
            else if (_locationNote != null)
            {
                // Notes read their stop time from the app-wide LocationNotes model, not from the
                // user.
                stopTimeSpan = AppModel.LocationNotes.GetLeftMineStopTime(_locationNote);
            }

            // A null or spent stop time shows as "0".
            StopTime.Set(ValidateTime(stopTimeSpan));
        }

        /// <summary>
        /// AvailableToCollect becomes true only in InProgressAvailable; Full, Empty and
        /// InProgressUnavailable all leave it false.
        /// </summary>
        private void FullUpdate(UserReadContext user, Location location)
        {
            switch (_state)
            {
                case State.InProgressUnavailable:
                    _stopCollection = false;
                    AvailableToCollect.Set(false);
                    break;
                case State.InProgressAvailable:
                    _stopCollection = false;
                    AvailableToCollect.Set(true);
                    break;
                case State.Full:
                    _stopCollection = true;
                    AvailableToCollect.Set(false);
                    break;
                case State.Empty:
                    _stopCollection = true;
                    AvailableToCollect.Set(false);
                    break;
            }
            Console.WriteLine(_stopCollection);
            SimpleUpdate(user, location);
        }

        private void SimpleUpdate(UserReadContext user, Location location)
        {
            TimeSpan? remaining = user.Locations.GetMineLeftMaxCollectionTime(location);
            MaxCollectionTime.Set(ValidateTime(remaining));

            TimeSpan? nextCollect = user.Locations.GetMineLeftNextCollectionTime(location);
            NextCollectionTime.Set(SetNextCollectionTime(nextCollect));

            // Both amounts are rounded up before display, so 12.3 collected against a limit of 100
            // gives "13/100".
            double value = Math.Ceiling(user.Locations.GetMineResourceCollected(location));
            double limit = Math.Ceiling(location.GameData.MineData.CollectedResourceLimit);

            AvailableResources.Set(string.Format("{0}/{1}", value, limit));
            // The buffer fill arrives as a percentage and is scaled to 0..1, so 45 becomes 0.45.
            Progress.Set((float)user.Locations.GetMineResourceBufferFilledPercent(location) / 100);
        }

        /// <summary>
        /// The checks run in priority order: a full buffer wins over an expired stop time, which
        /// wins over the next-collection timer.
        /// </summary>
        private void UpdateState(UserReadContext user, Location location)
        {
            if (user.Locations.CheckLastMaxCollectionTime(location))
            {
                _state = State.Full;
            }

            else if (!CheckDuration(user.Locations.GetLeftMineStopTime(location)))
            {
                _state = State.Empty;
            }
            else
            {
                // Only when neither case above applies is the state one of the two
                // InProgress values.
                _state = !CheckDuration(user.Locations.GetMineLeftNextCollectionTime(location))
                    ? State.InProgressAvailable
                    : State.InProgressUnavailable;
            }
            Log.Info("New State = " + _state);
        }

        private string ValidateTime(TimeSpan? val)
        {
            return val.HasValue && CheckDuration(val)
                ? DateFormatHelper.GetDateTimeString(val.Value, DateFormatModes.ThreeValues)
                : "0";
        }

        /// <summary>
        /// When no next-collection time is left, the localized max label is shown instead of a
        /// timer.
        /// </summary>
        private string SetNextCollectionTime(TimeSpan? val)
        {
            return val.HasValue && CheckDuration(val)
                ? DateFormatHelper.GetDateTimeString(val.Value, DateFormatModes.Full)
                : Localizer.Instance.Localize("controls-resourceFillingControl_max_name");
        }

        /// <summary>
        /// Only the hours, minutes and seconds components are tested. So 0:00:30 passes, while a
        /// null value, a zero span, a negative span or one under a second fails.
        /// </summary>
        private bool CheckDuration(TimeSpan? val)
        {
            return val.HasValue && (val.Value.Seconds > 0 ||
                                    val.Value.Minutes > 0 ||
                                    val.Value.Hours > 0);
        }

        #endregion

        private enum State
        {
            InProgressUnavailable,
            InProgressAvailable,
            Full,
            Empty
        }
    }
}
