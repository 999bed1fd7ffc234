/*
 * Base for clan board popups that ask for a time before posting a wall message. A chosen time span
 * is kept in SelectedTime and shown, formatted, in Time; OpenTimeSelectionPopup opens a selector
 * whose OK callback returns through OnOkAction to SetTime. ExecuteAddCmd sends the message and
 * toggles IsCommandSent around the command. The validation helpers push a notification and return
 * false when input is rejected, so callers stop.
 */
using Assets.Model.Base;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Common.Misc;
using Assets.Model.Base.Gameplay.Alliances.Commands;
using Assets.Model.Base.Gameplay.Alliances.Data;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Users.Data;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using System;

namespace Assets.ViewModel.Base.Popups.ClanBoard {
    public abstract class ClanBoardTimedBasePopup<TState> : PopupContext<TState> where TState : class {
        public readonly StringProperty Warning = new StringProperty();
        public readonly StringProperty Time = new StringProperty();
        /// <summary>
        /// Starts true, meaning no command is in flight; ExecuteAddCmd sets it false when the
        /// command starts and back to true when it finishes.
        /// </summary>
        public readonly BoolProperty IsCommandSent = new BoolProperty(true);

        /// <summary>
        /// Stays null until a time is chosen or set by a subclass; subclasses read .Value only
        /// after IsCorrectTime has passed.
        /// </summary>
        protected TimeSpan? SelectedTime = null;

        protected void OnOkAction(TimeSpan? selectedTime) {
            SetTime(selectedTime);
        }

        protected void SetTime(TimeSpan? selectedTime) {
            SelectedTime = selectedTime;

            // A null time clears SelectedTime but leaves the previous Time text unchanged.
            if (!SelectedTime.HasValue) {
                return;
            }

            var arg = new DateFormatHelper.FormatterData {
                Time = SelectedTime.Value,
                Format = DateFormatHelper.TimeFormat.Two,
                ShowMilliseconds = false
            };

            Time.Set(DateFormatHelper.GetDateTimeString2(arg));
        }

        protected void SetWarning(string localizerKey, int param) {
            Warning.Set(Localizer.Instance.Localize(localizerKey, param));
        }

        protected void SetCommandBegin() {
            IsCommandSent.Set(false);
        }

        protected void SetCommandEnd() {
            IsCommandSent.Set(true);
        }

        protected void ExecuteAddCmd(AllianceWallMessage message) {
            // On success the popup closes through OnCloseClick; IfFinished then restores
            // IsCommandSent.
            new AllianceWallAddCmd(message)
                .IfStarting(cmd => {
                    SetCommandBegin();
                })
                .IfOk(cmd => {
                    OnCloseClick();
                })
                .IfFinished(cmd => {
                    SetCommandEnd();
                })
                .Execute();
        }

        public void OpenTimeSelectionPopup(WallMessageGroupId type, bool withDays = false) {
            // MessageLiveTime is treated as hours and multiplied by 60 for the selector's minute
            // limit, so a live time of 48 caps the choice at 2880 minutes.
            AppViewModel.Popups.Open(
                withDays ? PopupType.DayHourSelectorPopup : PopupType.HourMinuteSelectorPopup,
                new DateTimeSelectorContext.State {
                    OnOkAction = OnOkAction,
                    MaxMinutesValue =
                        StaticData.Current.AllianceData.AllianceWallSettings[type].MessageLiveTime * 60
                });
        }

        protected bool IsCorrectTime(TimeSpan? time, bool skipNegative = false) {
            // With skipNegative any non-null span passes, even zero or negative; otherwise it must
            // be strictly positive, so TimeSpan.Zero fails.
            if (time.HasValue && (skipNegative || time.Value > TimeSpan.Zero)) {
                return true;
            }

            AppModel.Notifications.Push("popups-clanBoard_notification_selectCorrectTime", NotificationGroupId.None);
            return false;
        }

        /// <summary>
        /// An empty argument list returns true; the first null or empty field pushes a single
        /// notification and stops the loop.
        /// </summary>
        protected bool IsCorrectFields(params string[] fields) {
            for (var i = 0; i < fields.Length; ++i) {
                if (string.IsNullOrEmpty(fields[i])) {
                    AppModel.Notifications.Push("popups-clanBoard_alert_fillAllFields", NotificationGroupId.None);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Virtual so subclasses can change closing; ExecuteAddCmd also calls it after a successful
        /// add.
        /// </summary>
        public virtual void OnCloseClick() {
            Close(false);
        }
    }
}
