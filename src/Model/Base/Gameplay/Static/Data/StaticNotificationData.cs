/*
 * Maps ids to notification settings groups, each carrying its notification type ids and a
 * localized group name, all read from JSON.
 */
using Assets.Model.Base.Common.Localization;
using Json;
using System.Collections.Generic;

namespace Assets.Model.Base.Gameplay.Static.Data {
  public class StaticNotificationData
  {
    [Json.Json("n")]
    public Dictionary<int, NotificationSettingsGroupData> NotificationSettings;
  }

  public class NotificationSettingsGroupData
  {
    [Json.Json("n")]
    public List<int> NotificationTypes;

    [Json.Json("g")]
    public LocalizedText GroupName;
  }
}
