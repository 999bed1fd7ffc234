using System.Reflection;
using Assets.Model.Base.Common.Logging;
using Json;

namespace Assets.Model.Base.Gameplay.Login
{
    /// <summary>
    /// The account the auth server gave this device: its social id and security key, the guest
    /// account kept beside a Facebook one, and the cluster it plays on. Stored as JSON under short
    /// keys.
    /// </summary>
    public class AuthServerUserCredentials
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        [JsonAttribute("s")]
        public long? SocialId;

        [JsonAttribute("k")]
        public string AuthSecurityKey;

        [JsonAttribute("f")]
        public string FacebookId;

        [JsonAttribute("t")]
        public string FacebookAccessToken;

        [JsonAttribute("gs")]
        public long? GuestSocialId;

        [JsonAttribute("gk")]
        public string GuestAuthSecurityKey;

        [JsonAttribute("v")]
        public string VendorId;

        [JsonAttribute("c")]
        public int ClusterId;

        /// <summary>
        /// Set when the next authentication is to go through Facebook.
        /// </summary>
        [JsonAttribute("u")]
        public bool ShouldUseFacebook;

        /// <summary>
        /// An account with no Facebook id is a guest.
        /// </summary>
        [JsonSkip]
        public bool IsGuest
        {
            get { return string.IsNullOrEmpty(FacebookId); }
        }

        /// <summary>
        /// True once the auth server has given both the social id and its key.
        /// </summary>
        [JsonSkip]
        public bool IsAuthenticated
        {
            get { return SocialId.HasValue && !string.IsNullOrEmpty(AuthSecurityKey); }
        }

        /// <summary>
        /// Takes the account from an authentication answer; a guest answer also becomes the kept
        /// guest account.
        /// </summary>
        public void Update(AuthenticateCmd.Output dto)
        {
            SocialId = dto.Id;
            AuthSecurityKey = dto.AuthSecurityKey;
            FacebookId = dto.FacebookId;
            ClusterId = dto.ServerId;
            ShouldUseFacebook = false;

            if (IsGuest)
            {
                GuestSocialId = dto.Id;
                GuestAuthSecurityKey = dto.AuthSecurityKey;
            }
        }

        /// <summary>
        /// Null (not logged in to Facebook) clears the Facebook data.
        /// </summary>
        public void UpdateFacebookData(FacebookCredentials facebook)
        {
            FacebookId = facebook == null ? null : facebook.UserId;
            FacebookAccessToken = facebook == null ? null : facebook.AccessToken;
        }

        /// <summary>
        /// Logs an error, tagged with the caller, when a social id comes without its key or a key
        /// without its id.
        /// </summary>
        public void Validate(string tag)
        {
            if (SocialId.HasValue == string.IsNullOrEmpty(AuthSecurityKey))
            {
                Log.ErrorFormat("{0}: invalid credentials, social id {1} with {2} key", tag, SocialId,
                    string.IsNullOrEmpty(AuthSecurityKey) ? "no" : "a");
            }

            if (GuestSocialId.HasValue == string.IsNullOrEmpty(GuestAuthSecurityKey))
            {
                Log.ErrorFormat("{0}: invalid credentials, guest social id {1} with {2} key", tag, GuestSocialId,
                    string.IsNullOrEmpty(GuestAuthSecurityKey) ? "no" : "a");
            }
        }
    }
}
