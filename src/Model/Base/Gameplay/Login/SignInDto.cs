/*
 * Request body of the "SignIn2" game command, mapped to short JSON keys; SignInCmd.Init fills it
 * from social settings, the static data cache, app settings and device data, and a redirected
 * command resends the same instance.
 */
using System.Collections.Generic;
using Assets.Model.Base.Gameplay.Users.Data;
using Json;

namespace Assets.Model.Base.Gameplay.Login
{
    public class SignInDto
    {
        // Данные из соц. сетей
        [JsonAttribute("s")]
        public UserSocialData UserSocialData;

        //Список идентификаторов друзей в соц. сети
        [JsonAttribute("f")]
        public IEnumerable<string> FriendSocialIds;

        // id пригласившего игрока
        [JsonAttribute("i")]
        public string InvitedByUserSocialId;

        /// <summary>
        /// Null unless an advertising id was found; then it is "AID=" followed by the id without
        /// hyphens, in upper case.
        /// </summary>
        [JsonAttribute("l")]
        public string UrlParams;

        //hashes of clientStaticData
        [JsonAttribute("h")]
        public string[] KnownStaticDataHashes;

        [JsonAttribute("bn")]
        public string BundleName;

        /// <summary>
        /// Not set by SignInCmd.Init, so it is sent with its default value, as are
        /// InvitedByUserSocialId and LoginType.
        /// </summary>
        [JsonAttribute("d")]
        public string DeviceType;

        [JsonAttribute("o")]
        public MobileLoginType LoginType;

        [JsonAttribute("c")]
        public ClientInfo ClientInfo;

        [JsonAttribute("fi")]
        public string FakeUserId;

        [JsonAttribute(".tz")]
        public double? TimeZoneOffset; //in minutes

        [JsonAttribute(".ud")]
        public string UnityDeviceIdentifier;
    }
}
