/*
 * Exposes one adviser report message as bindable properties for a list item and holds the item
 * actions that every report kind shares. Set fills the properties from the message header and
 * body. Subclasses override Set, ShowDetails and Delete to add their own fields and navigation,
 * calling the base versions first.
 */
using System;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Gameplay.Messages.Data;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.Model.Base;

namespace Assets.ViewModel.Base.Forms.Advisers.AdvisersReportsItems
{
    public class BaseReportContext : SimpleContext, ISettableContext<Message>
    {
        public readonly LongProperty MessageId = new LongProperty();
        public readonly BoolProperty IsRead = new BoolProperty();
        public readonly BoolProperty IsInEditMode = new BoolProperty();

        public readonly IntProperty ReportType = new IntProperty();
        public readonly StringProperty DateTime = new StringProperty();
        public readonly StringProperty Date = new StringProperty();
        public readonly StringProperty Time = new StringProperty();
        public readonly StringProperty Message = new StringProperty();

        public readonly BoolProperty IsFirstItem = new BoolProperty();

        public virtual void Set(Message message)
        {
            // A message missing its header or body leaves every property at its earlier value.
            if (message == null || message.Header == null || message.Body == null) return;

            UpdateEditMode();

            MessageId.Set(message.Header.Id);
            IsRead.Set(message.Header.IsRead);
            DateTime.Set(Localizer.GetLocalDateTimeString(message.Body.Time, false, " "));
            Date.Set(Localizer.GetLocalDateString(message.Body.Time));
            Time.Set(Localizer.GetLocalTimeString(message.Body.Time, false));
            Message.Set(AdvisersReportHelper.GetReportText(message));
        }

        public virtual void UpdateEditMode()
        {
            IsInEditMode.Set(AdvisersContext.IsEditModeCurrentlyOn);
        }

        public virtual void MarkAsRead()
        {
            // The user model is edited only when the item is unread and the app model is active.
            // The local flag becomes true either way, so a second call makes no model edit.
            if (!IsRead && AppModel.IsActive)
            {
                using (var context = AppModel.EditUser())
                    context.Messages.MarkMessageAsRead(MessageId);
            }
            IsRead.Set(true);
        }

        public virtual void Delete()
        {
            using (var context = AppModel.EditUser())
                context.Messages.RemoveMessage(MessageId);
        }

        /// <summary>
        /// Opening details counts as reading the report, so subclasses that call this first get the
        /// read marking before they navigate.
        /// </summary>
        public virtual void ShowDetails()
        {
            MarkAsRead();
        }
    }
}
