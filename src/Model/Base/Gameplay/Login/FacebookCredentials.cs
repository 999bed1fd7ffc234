/*
 * Holds a Facebook user id, an inviter id and an access token under short JSON keys.
 */
using Json;

namespace Assets.Model.Base.Gameplay.Login
{
    public class FacebookCredentials
    {
        [JsonAttribute("i")]
        public string UserId;
        [JsonAttribute("r")]
        public string InviterId;
        [JsonAttribute("a")]
        public string AccessToken;
    }
}
