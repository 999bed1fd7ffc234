/*
 * Text for one global event, refreshed on every user normalization. Without a deadline, the
 * message format is shown as is. With a deadline, the remaining time until it is inserted into the
 * format under the expiredTime key.
 */
#region

using System;
using Assets.Model.Base;
using Assets.Model.Base.Common.Misc;
using Assets.Model.Base.Gameplay;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;

#endregion

namespace Assets.ViewModel.Base.Controls.GlobalEventsNotification
{
    public class GlobalEventMessageContext : RefreshableContext
    {

        #region Fields

        public readonly StringProperty Text = new StringProperty();

        private DateTime? _timeDeadline = null;
        private string _messageFormat = string.Empty;

        #endregion

        #region Constructor

        public GlobalEventMessageContext(DateTime? timeDeadline, string messageFormat)
        {
            _timeDeadline = timeDeadline;
            _messageFormat = messageFormat;
        }

        #endregion

        #region Methods

        protected override void Subscribe(UserReadContext user)
        {
            // Every normalization triggers Refresh, which keeps the countdown text current.
            Subscriber.Enable(user.Normalization.OnNormalized);
        }


        protected override void Refresh(UserReadContext user)
        {
            UpdateText();
        }


        private void UpdateText()
        {
            // The remaining time is the deadline minus the current server UTC time. For example, a
            // deadline 3 hours 20 minutes ahead fills expiredTime with that span in full format.
            Text.Set(_timeDeadline == null
                ? _messageFormat
                : StringUtils.FormatByKey(_messageFormat, "expiredTime", DateFormatHelper.GetDateTimeString(_timeDeadline.Value - AppModel.ServerTime.UtcNow, DateFormatModes.Full, false, false, false)));
        }

        #endregion
    }
}
