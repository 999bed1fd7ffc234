/*
 * Stores one account's data tied to its auth cluster and user id, serialized with short keys.
 * SettingsManager.GetUserSettings compares ServerId and UserId to reject data from another
 * account.
 */
using System.Collections.Generic;
using Json;

namespace Assets.Model.Base.Common.Settings
{
    public class UserSettingsByServer
    {
        public UserSettingsByServer()
        {
        }

        /// <summary>
        /// Needs AuthServer.Credentials to be set, because the cluster id is copied from it;
        /// ReadQuestIds starts empty.
        /// </summary>
        public UserSettingsByServer(long userId)
        {
            ServerId = AppModel.Settings.AuthServer.Credentials.ClusterId;
            UserId = userId;
            ReadQuestIds = new List<int>();
        }

        /// <summary>
        /// The nullable ServerId and UserId never equal a real id when null, so GetUserSettings
        /// rejects such data.
        /// </summary>
        [Json.Json("s")] public int? ServerId;

        [Json.Json("u")] public long? UserId;

        [Json.Json("r")] public List<int> ReadQuestIds;
    }
}
