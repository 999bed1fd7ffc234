/*
 * Holds the client's settings in one object. Stored preferences go through the Local store, or the
 * Cloud store for the device GUID; object values are serialized as JSON, and every setter saves
 * right after it writes. Server-related state (device data, auth and game server settings,
 * features) lives in fields that Init fills and that Update later refreshes with a sign-in result,
 * while Refresh loads the stored agreement token into memory. Keys tied to an account use the auth
 * cluster id, so AuthServer.Credentials must be set before those members are used.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Assets.Dependencies.Build;
using Assets.Dependencies.Helpers;
using Assets.Model.Base.Common.Logging;
using Assets.Model.Base.Common.SocialInteraction.Facebook;
using Assets.Model.Base.Gameplay.Login;
using Assets.Model.Base.Gameplay.Users;
using Assets.Model.Base.Gameplay.Users.Data;
using Json;
using UnityEngine;

namespace Assets.Model.Base.Common.Settings
{
    public class SettingsManager
    {
        /// <summary>
        /// These names are the keys in the Local and Cloud stores, so renaming one means data
        /// already stored under the old name is no longer read.
        /// </summary>
        private const string GameLocaleNameKey = "GameCultureKey";
        private const string HdModeKey = "HdMode";
        private const string AnimationKey = "AnimationEnabled";
        private const string NotificationKey = "NotificationEnabled";
        private const string SoundKey = "SoundEnabled";
        private const string MusicKey = "MusicEnabled";
        private const string NotificationGroupKey = "NotificationGroupKey";
        private const string ConfigMigratedFromCppKey = "ConfigMigratedFromCppKey";
        /// <summary>
        /// Has one placeholder for the auth cluster id, so each cluster keeps its own attach data;
        /// for example, cluster 3 gives FacebookAttachData3Key.
        /// </summary>
        private const string FacebookAttachDataFormatKey = "FacebookAttachData{0}Key";
        private const string KayakoKnownPostsIdsKey = "KayakoKnownPostsIds";
        private const string KayakoEnabledKey = "KayakoEnabled";
        private const string KayakoDeviceGuidKey = "KayakoDeviceGuid";
        private const string UserSettingsKey = "UserSettingsKey";
        private const string RecipesAvailability = "RecipesAvailability";
        private const string RecipesOrder = "RecipesOrder";
        private const string UserAgreementTokenKey = "UserAgreementTokenKey";

        public readonly LocalSettings Local = new LocalSettings();

        public readonly CloudSettings Cloud = new CloudSettings();

        /// <summary>
        /// Device, AuthServer and GameServer stay null until Init runs, and Features stays null
        /// until Update runs.
        /// </summary>
        public DeviceData Device;
        public string AppBundleName;
        public AuthServerSettings AuthServer;
        public GameServerSettings GameServer;
        public BundleSettings Bundles;
        public CommonSocialData SocialUser;
        public FeatureSettings Features;
        public string FakeUserId;
        public TimeSpan MaxNoRestartPause = TimeSpan.FromMinutes(10);
        public bool UseExposedRequestSign = true;
        public FacebookAttachData FacebookAttachData
        {
            get
            {
                // Any exception while building the key or parsing is caught, including one from a
                // null AuthServer or Credentials, and the getter then returns a new default
                // object.
                try
                {
                    string facebookAttachDataString = Local.GetString(
                        string.Format(FacebookAttachDataFormatKey, AppModel.Settings.AuthServer.Credentials.ClusterId));
                    // An empty or absent stored string also falls through to a new default object.
                    if (!string.IsNullOrEmpty(facebookAttachDataString))
                    {
                        return Json.JsonMain.FromJsonStr<FacebookAttachData>(facebookAttachDataString);
                    }
                }
                catch
                {
                    Log.Error("SettingsManager.FacebookAttachData: Cannot parse FacebookAttachData");
                }
                return new FacebookAttachData();
            }
            set
            {
                // Without credentials there is no cluster id to key by, so the write is dropped
                // after logging.
                if (AppModel.Settings.AuthServer.Credentials == null)
                {
                    Log.Error("SettingsManager.FacebookAttachData: AppModel.Settings.AuthServer.Credentials is null");
                    return;
                }
                Local.SetString(
                    string.Format(FacebookAttachDataFormatKey, AppModel.Settings.AuthServer.Credentials.ClusterId),
                    Json.JsonMain.ToJsonStr(value));
                // Saving straight after the write makes the value persist without a separate
                // flush; the other setters here do the same.
                Local.Save();
            }
        }

        public SettingState ConfigMigratedFromCpp
        {
            // The stored int is cast back to SettingState without a range check, so any stored
            // number becomes an enum value.
            get { return (SettingState)Local.GetInt(ConfigMigratedFromCppKey); }
            set
            {
                Local.SetInt(ConfigMigratedFromCppKey, (int)value);
                Local.Save();
            }
        }

        public SettingState HdModeEnabled
        {
            get { return (SettingState)Local.GetInt(HdModeKey); }
            set
            {
                Local.SetInt(HdModeKey, (int)value);
                Local.Save();
            }
        }

        public string Locale
        {
            get { return Local.GetString(GameLocaleNameKey); }
            set
            {
                // SaveLocale writes a two-letter ISO language name here.
                Local.SetString(GameLocaleNameKey, value);
                Local.Save();
            }
        }

        /// <summary>
        /// This can return null when nothing is stored or the JSON is invalid.
        /// </summary>
        public UserSettingsByServer UserSettings
        {
            get
            {
                // The JSON is parsed again on every read and nothing is cached, so a caller that
                // changes the returned object must assign it back to persist the change, as
                // ReadQuestIds does.
                var userSettingsRaw = Local.GetString(UserSettingsKey);
                var settings = Json.JsonMain.FromJsonStr<UserSettingsByServer>(userSettingsRaw);
                return settings;
            }
            set
            {
                Local.SetString(UserSettingsKey, Json.JsonMain.ToJsonStr(value));
                Local.Save();
            }
        }

        /// <summary>
        /// Filled from storage by Refresh or by the setter; it is not read back from storage on
        /// each get.
        /// </summary>
        private UserAgreementToken _agreementToken;

        public UserAgreementToken UserAgreementToken
        {
            get { return _agreementToken; }
            set
            {
                _agreementToken = value;
                // The save is dispatched to the main thread, and TrySaveUserAgreementToken reads
                // the field when it runs, so it stores whatever the field holds at that moment.
                AppModel.MainThread.DispatchOrEnqueue("SettingsManager.TrySaveUserAgreementToken", TrySaveUserAgreementToken);
            }
        }

        public long? UserId
        {
            // Parses the stored user settings on each call and gives null when nothing usable is
            // stored.
            get { var userSettings = UserSettings; return userSettings == null ? (long?)null : userSettings.UserId; }
        }

        private List<int> _readQuestIdsLocal;

        /// <summary>
        /// The first read is cached for the lifetime of this object, and later reads return the
        /// same list instance. The setter updates the cache and, when user settings are stored,
        /// the stored JSON.
        /// </summary>
        public List<int> ReadQuestIds
        {
            get
            {
                if (_readQuestIdsLocal == null)
                {
                    var userSettings = UserSettings;
                    _readQuestIdsLocal = userSettings != null ? userSettings.ReadQuestIds : new List<int>();
                }
                return _readQuestIdsLocal;
            }
            set
            {
                // The stored settings are read before the cache changes; if none are stored, only
                // the in-memory list changes and the value is not persisted.
                var userSettings = UserSettings;
                _readQuestIdsLocal = value;
                if (userSettings == null) return;
                userSettings.ReadQuestIds = value;
                UserSettings = userSettings;
            }
        }

        public bool AnimationEnabledLocal
        {
            get
            {
                // Only an explicit Enabled counts as true; an unset value or Disabled reads false.
                return AnimationEnabledLocalState.HasValue && AnimationEnabledLocalState.Value == SettingState.Enabled;
            }
            set { AnimationEnabledLocalState = value ? SettingState.Enabled : SettingState.Disabled; }
        }

        public SettingState? AnimationEnabledLocalState
        {
            get
            {
                // IsExist tells an unset value apart from a stored one, so null means the user
                // never chose.
                if (Local.IsExist(AnimationKey))
                {
                    return (SettingState) Local.GetInt(AnimationKey);
                }
                return null;
            }

            set
            {
                // Assigning null is ignored rather than deleting the key, so once a state is
                // stored this property cannot go back to null; the sound, music, notification and
                // notification-group properties below work the same way.
                if (value.HasValue)
                {
                    Local.SetInt(AnimationKey, (int)value.Value);
                    Local.Save();
                }
            }
        }

        public SettingState? NotificationsEnabled
        {
            get
            {
                if (Local.IsExist(NotificationKey))
                {
                    return (SettingState) Local.GetInt(NotificationKey);
                }
                return null;
            }

            set
            {
                if (value.HasValue)
                {
                    Local.SetInt(NotificationKey, (int)value.Value);
                    Local.Save();
                }
            }
        }

        public SettingState? SoundEnabledLocal
        {
            get
            {
                if (Local.IsExist(SoundKey))
                {
                    return (SettingState) (Local.GetInt(SoundKey));
                }
                return null;
            }

            set
            {
                if (value.HasValue)
                {
                    Local.SetInt(SoundKey, (int)value.Value);
                    Local.Save();
                }
            }
        }

        public SettingState? MusicEnabledLocal
        {
            get
            {
                if (Local.IsExist(MusicKey))
                {
                    return (SettingState) (Local.GetInt(MusicKey));
                }
                return null;
            }

            set
            {
                if (value.HasValue)
                {
                    Local.SetInt(MusicKey, (int)value.Value);
                    Local.Save();
                }
            }
        }

        public NotificationGroupId? NotificationGroupLocal
        {
            get
            {
                if (Local.IsExist(NotificationGroupKey))
                {
                    return (NotificationGroupId) Local.GetInt(NotificationGroupKey);
                }
                return null;
            }

            set
            {
                if (value.HasValue)
                {
                    Local.SetInt(NotificationGroupKey, (int)value.Value);
                    Local.Save();
                }
            }
        }

        public string KayakoDeviceGuid
        {
            get
            {
                // The Cloud copy wins. If there is none, a Local copy is moved to Cloud, and
                // otherwise a new GUID is made and saved to Cloud. Later reads therefore return
                // the same value while the Cloud store keeps it. This getter writes and saves as a
                // side effect.
                if (Cloud.IsExist(KayakoDeviceGuidKey))
                {
                    return Cloud.GetString(KayakoDeviceGuidKey);
                }
                
                if (Local.IsExist(KayakoDeviceGuidKey))
                {
                    var cloudDeviceGuid = Local.GetString(KayakoDeviceGuidKey);
                    Cloud.SetString(KayakoDeviceGuidKey, cloudDeviceGuid);
                    Cloud.Save();
                    return cloudDeviceGuid;
                }

                var deviceGuid = System.Guid.NewGuid().ToString();
                Cloud.SetString(KayakoDeviceGuidKey, deviceGuid);
                Cloud.Save();
                return deviceGuid;
            }
        }

        public bool KayakoEnabled
        {
            get
            {
                // Any nonzero stored int reads as true. The setter is private, and only Update
                // writes it.
                return Local.GetInt(KayakoEnabledKey) != 0;
            }
            private set
            {
                Local.SetInt(KayakoEnabledKey, value ? 1 : 0);
                Local.Save();
            }
        }

        public Dictionary<int, int> KayakoKnownPostsIds
        {
            get
            {
                var idsJson = Local.GetString(KayakoKnownPostsIdsKey);
                // An empty or absent string gives a new empty dictionary. Each read is a fresh
                // parse, so changes must be assigned back to be saved; the setter ignores null.
                return string.IsNullOrEmpty(idsJson) ? new Dictionary<int, int>() : Json.JsonMain.FromJsonStr<Dictionary<int, int>>(idsJson);
            }
            set
            {
                if(value == null)
                    return;
                var idsJson = Json.JsonMain.ToJsonStr(value);
                Local.SetString(KayakoKnownPostsIdsKey, idsJson);
                Local.Save();
            }
        }

        public void ResetAllSettings()
        {
            // Clears both stores through AppModel.Settings and then resets the in-memory
            // credentials. _readQuestIdsLocal and _agreementToken keep their current values.
            AppModel.Settings.Local.DeleteAll();
            AppModel.Settings.Cloud.DeleteAll();
            AuthServer.Credentials = null;
            // The old credentials are read first so that their ClientVersion carries over into the
            // otherwise empty replacement.
            var gameServerCredentials = GameServer.Credentials;
            GameServer.Credentials = new GameServerCredentials { ClientVersion = gameServerCredentials.ClientVersion };
        }

        public void Update(SignInResultDto dto)
        {
            // GameServer is updated before Features is rebuilt from the same result, and
            // KayakoEnabled is then persisted from the new features.
            GameServer.Update(dto);
            Features = new FeatureSettings(dto);
            KayakoEnabled = Features.KayakoEnabled;
        }

        /// <summary>
        /// What is known before any server answer: the device, the auth server of the build's list
        /// with the stored account, and the game server credentials, whose address comes later
        /// with the auth answer. No platform is compiled for, so the device type is None.
        /// </summary>
        public void Init()
        {
            Device = new DeviceData
            {
                DeviceType = DeviceOSId.None,
                DeviceLocale = DeviceManager.GetLocale(),
                AppClientVersion = BuildSettings.ClientVersion,
                VersionCode = BuildSettings.CurrentConfig.ClientVersionCode
            };
            AppBundleName = DeviceManager.GetBundleName();
            AuthServer = new AuthServerSettings(BuildSettings.GetCurrentServerUrl()) { Credentials = AuthenticateUtils.LoadCredentials() };
            // GetDeviceCulture runs before GameServer is assigned in this call. When the app is
            // not active, it falls back to the stored locale or to the device locale, and Device
            // is set above for exactly that reason.
            GameServer = new GameServerSettings(BuildSettings.ClientVersion, GetDeviceCulture().Name);
        }

        public void Refresh()
        {
            TryReadUserAgreementToken();
        }

        public string ToUserInfoString()
        {
            // Builds a short diagnostic string that gains detail as more state exists. For
            // example, version code "12" gives the prefix "vc12 ". With ClientVersion "1.0", short
            // revision "abc" and social id "s", the result is "vc12 v1.0:abc s"; with cluster 3
            // "en" and no user it ends in " c03:en".
            var versionCode = Device.VersionCode;
            if (!string.IsNullOrEmpty(versionCode))
            {
                versionCode = "vc" + versionCode + " ";
            }
            if (GameServer == null)
            {
                return versionCode + " -";
            }
            var credentials = GameServer.Credentials;
            if (credentials == null)
            {
                return versionCode + " --";
            }
            var result = string.Format("{3}v{0}:{1} {2}", credentials.ClientVersion, SvnRev.ShortString ?? "?", credentials.UserSocialId, versionCode);
            var cluster = GameServer.Cluster;
            if (cluster == null)
            {
                return result;
            }
            var segments = GameServer.Segments;
            // A UserId of 0 or missing segments leaves out the user id and the segment part.
            if (credentials.UserId == 0 || segments == null)
            {
                return string.Format("{0} c{1:00}:{2}", result, cluster.Id, cluster.Locale);
            }
            return string.Format("{0} {1} c{2:00}:s{3:00}:{4}", result, credentials.UserId, cluster.Id, segments.CurrentId, cluster.Locale);
        }

        public CultureInfo GetDeviceCulture()
        {
            // While the app is active, the server credentials' locale decides the culture and is
            // also stored locally.
            if (AppModel.IsActive)
            {
                var serverCulture = new CultureInfo(GameServer.Credentials.Locale);
                SaveLocale(serverCulture);
                return serverCulture;
            }

            var locale = Local.GetString(GameLocaleNameKey);
            if (string.IsNullOrEmpty(locale))
            {
                // Without a stored locale, the device locale is cut to its first two letters, so
                // "en_US" becomes "en". When Device is still null, as during Init, DeviceManager
                // is asked directly.
                locale = Device == null ? DeviceManager.GetLocale() : Device.DeviceLocale;
                if (!string.IsNullOrEmpty(locale) && locale.Length >= 2)
                {
                    locale = locale.Substring(0, 2);
                }
            }
            return LanguageHelper.LocaleNameToCultureInfo(locale);
        }

        public void SaveDeviceLocale(string locale)
        {
            // The game server credentials are updated first, and then the same locale is stored
            // locally as a two-letter name.
            AppModel.Settings.GameServer.Credentials.UpdateLocale(locale);
            var culture = new CultureInfo(locale);
            SaveLocale(culture);
        }

        private void SaveLocale(CultureInfo culture)
        {
            // Stores only the two-letter name, so "en-US" is kept as "en". The write is skipped
            // when that value is already stored, which avoids a save on every call.
            var cultureLocaleName = culture.TwoLetterISOLanguageName;
            var localSettingsLocale = Local.GetString(GameLocaleNameKey);
            if (localSettingsLocale != cultureLocaleName)
            {
                Locale = cultureLocaleName;
            }
        }

        private static readonly ILog Log = LogManager.GetLogger(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType);

        public IEnumerable<Language> GetEnabledLanguages()
        {
            // Before Update has set Features, the choice is left to LanguageHelper.
            if (Features == null)
            {
                return LanguageHelper.GetEnabledLanguages();
            }

            var disabled = Features.DisabledLanguages;
            if (disabled == null || disabled.Length == 0)
            {
                return LanguageHelper.Languages;
            }
            // Drops any language whose locale string matches an entry of DisabledLanguages. The
            // result is a lazy query over the captured array.
            return LanguageHelper.Languages.Where(l => disabled.FirstOrDefault(dl => dl == LanguageHelper.ToLocale(l)) == null);
        }


        public UserSettingsByServer GetUserSettings(long userId)
        {
            var settings = Json.JsonMain.FromJsonStr<UserSettingsByServer>(Local.GetString(UserSettingsKey));

            // Stored data is returned only when its ServerId matches the current auth cluster and
            // its UserId matches the given id, so another account's data comes back as null.
            if (settings == null || settings.ServerId != AuthServer.Credentials.ClusterId || settings.UserId != userId)
                return null;

            return settings;
        }

        public bool AddReadQuestId(int questId)
        {
            // Changes the cached list in place and then assigns it back so it is persisted. A
            // quest id that is already present returns false and writes nothing.
            var currentReadQuests = ReadQuestIds;
            if (currentReadQuests.Contains(questId))
                return false;
            currentReadQuests.Add(questId);
            ReadQuestIds = currentReadQuests;
            return true;
        }

        public void TrySaveUserAgreementToken()
        {
            Local.SetString(UserAgreementTokenKey, Json.JsonMain.ToJsonStr(_agreementToken));
            Local.Save();
        }

        public void TryDeleteUserAgreementToken()
        {
            var token = UserAgreementToken;
            var clusterId = AppModel.Settings.AuthServer.Credentials.ClusterId;
            // Deletes only when the in-memory token belongs to the current social user and
            // cluster. The in-memory field itself is left unchanged.
            if (token == null || token.UserId != GameServer.Credentials.UserSocialId || token.ClusterId != clusterId)
            {
                return;
            }
            Local.DeleteKey(UserAgreementTokenKey);
            Local.Save();
        }

        private void TryReadUserAgreementToken()
        {
            // When nothing is stored, the in-memory token keeps its current value.
            if (!Local.IsExist(UserAgreementTokenKey))
            {
                return;
            }

            _agreementToken = Json.JsonMain.FromJsonStr<UserAgreementToken>(Local.GetString(UserAgreementTokenKey));
        }
    }
}
