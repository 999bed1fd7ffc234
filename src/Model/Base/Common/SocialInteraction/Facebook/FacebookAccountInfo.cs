/*
 * Maps the JSON fields of a Facebook user profile onto members, including nested permission and
 * app-request data. IsMale is worked out from the gender string.
 */
using Json;

namespace Assets.Model.Base.Common.SocialInteraction.Facebook
{
    public class FacebookAccountInfo
    {
        public FacebookAccountInfo() { }

        [Json.Json("id")]
        public long Id;

        [Json.Json("name")]
        public string Name;

        [Json.Json("first_name")]
        public string FirstName;

        /// <summary>
        /// The JSON last_name field lands in SecondName.
        /// </summary>
        [Json.Json("last_name")]
        public string SecondName;

        [Json.Json("locale")]
        public string Locale;

        [Json.Json("link")]
        public string LinkToProfile;

        [Json.Json("timezone")]
        public int TimeZone;

        [Json.Json("gender")]
        public string Gender;

        [Json.Json("permissions")]
        public FacebookPermissions Permissions;

        [Json.Json("apprequests")]
        public FacebookRequests Requests;

        [Json.Json("email")]
        public string Email;

        /// <summary>
        /// The check is case-sensitive and treats only the exact string "female" as not male, so a
        /// missing or any other value counts as male.
        /// </summary>
        public bool IsMale { get { return string.IsNullOrEmpty(Gender) || !Gender.Equals("female"); } }
    }
}
