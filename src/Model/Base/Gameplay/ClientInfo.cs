/*
 * A snapshot of the device, platform and client build, serialized under short JSON keys. The
 * constructor sets every field from its two arguments, DeviceManager, BuildSettings, the revision
 * info and the stored push settings.
 */
using Assets.Dependencies.Build;
using Assets.Dependencies.Helpers;
using Assets.Model.Base.Common;
using Assets.Model.Base.Common.Settings;
using Json;

namespace Assets.Model.Base.Gameplay
{
    public class ClientInfo
    {
        [Json("i")]
        public PlatformId PlatformId;

        [Json("v")]
        public string PlatformVersion;

        [Json("n")]
        public string DeviceName;

        [Json("cn")]
        public string DeviceCodeName;

        [Json("a")]
        public string DeviceAdvertisingId;

        [Json("l")]
        public string DeviceLocale;

        [Json("c")]
        public string ClientVersion;

        [Json("r")]
        public long ClientRevision;

        [Json("b")]
        public string ApplicationClientName;

        [Json("x")]
        public int ScreenPixelsX;

        [Json("y")]
        public int ScreenPixelsY;

        [Json("dx")]
        public float DPIX;

        [Json("dy")]
        public float DPIY;

        [Json("nt")]
        public bool NotificationTurnedOn;

        public ClientInfo(DeviceData device, string urlParams)
        {
            PlatformId = device.DeviceType.ToPlatformId();

            this.PlatformVersion = device.OsVersion;

            DeviceName = device.Device;
            DeviceCodeName = device.DeviceCodeName;
            // The advertising id field is filled with the urlParams argument as given, not read
            // from the device.
            DeviceAdvertisingId = urlParams;

            DeviceLocale = DeviceManager.GetLocale();

            ClientVersion = BuildSettings.ClientVersion;
            // Falls back to 0 when no current revision information is available.
            ClientRevision = SvnRev.Current != null ? SvnRev.Current.Revision : 0;

            ApplicationClientName = DeviceManager.GetBundleName();

            ScreenPixelsX = DeviceManager.GetScreenHeight();
            ScreenPixelsY = DeviceManager.GetScreenWidth();

            DPIX = DeviceManager.GetXDPI();
            DPIY = DeviceManager.GetYDPI();

            // True only when a push token is stored and the device reports that notifications are
            // on; a null or empty token forces false.
            NotificationTurnedOn = !string.IsNullOrEmpty(AppModel.Settings.Device.PushNotificationsToken) && DeviceManager.NotificationTurnedOn();
        }
    }
}
