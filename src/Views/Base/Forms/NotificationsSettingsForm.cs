/*
 * Binds NotificationSettingsContext to a form view reporting FormType.NotificationsSettingsForm as
 * its Type.
 */
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Forms.Settings;
using Assets.Views.Base.Common;

namespace Assets.Views.Base.Forms
{
  public class NotificationsSettingsForm : Form<NotificationSettingsContext>
  {
    public override FormType Type { get { return FormType.NotificationsSettingsForm; } }
  }
}
