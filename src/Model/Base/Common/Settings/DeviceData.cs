/*
 * Describes the client device and build as a JSON record with short keys, and maps the device OS
 * enum to a platform id. DeviceData holds only data. DeviceOsIdExt.ToPlatformId converts a
 * DeviceType value for code that works with PlatformId.
 */
namespace Assets.Model.Base.Common.Settings
{
    using System;

    using Assets.Model.Base.Gameplay;

    using JsonAttr = Json.JsonAttribute;
    using Json;

    public class DeviceData
    {
        [JsonAttr("ot")]
        public DeviceOSId DeviceType;

        [JsonAttr("l")]
        public string DeviceLocale;

        [JsonAttr("os")]
        public string OperatingSystem;

        [JsonAttr("ov")]
        public string OsVersion;

        [JsonAttr("d")]
        public string Device;

        [JsonAttr("dn")]
        public string DeviceCodeName;

        [JsonAttr("t")]
        public string PushNotificationsToken;

        [JsonAttr("bn")]
        public string ApplicationClientName;

        [JsonAttr("mp")]
        public string ModelAndProduct;

        [JsonAttr("al")]
        public string ApiLevel;

        [JsonAttr("iv")]
        public string IncrementalVersion;

        [JsonAttr("tc")]
        public string TexturesCompression;

        [JsonAttr("vc")]
        public string VersionCode;

        /// <summary>
        /// The keys for GuestId and MacAddress begin with a dot, unlike the others; changing any
        /// key string changes the serialized field name.
        /// </summary>
        [JsonAttr(".d")]
        public string GuestId;

        [JsonAttr(".m")]
        public string MacAddress;

        [JsonAttr("ai")]
        public string AdvertiserIdentifier;

        [JsonAttr("vi")]
        public string VendorIdentifier;

        [JsonAttr("bt")]
        public string BuildTag;

        [JsonAttr("bv")]
        public string BuildVersion;

        [JsonAttr("cv")]
        public string AppClientVersion;
    }

    public static class DeviceOsIdExt
    {
        /// <summary>
        /// Maps each listed OS id to a platform; None falls back to iOS, so an unset DeviceType
        /// reads as iOS.
        /// </summary>
        public static PlatformId ToPlatformId(this DeviceOSId osId)
        {
            switch (osId)
            {
                case DeviceOSId.None:
                    return PlatformId.iOS;
                case DeviceOSId.iOs:
                    return PlatformId.iOS;
                case DeviceOSId.Android:
                    return PlatformId.Android;
                case DeviceOSId.Web:
                    return PlatformId.Web;
                case DeviceOSId.Amazon:
                    return PlatformId.Amazon;
                default:
                    // Any other value, such as a newly added enum member or a cast integer, throws
                    // instead of being mapped.
                    throw new ArgumentOutOfRangeException("osId");
            }
        }
    }

}
