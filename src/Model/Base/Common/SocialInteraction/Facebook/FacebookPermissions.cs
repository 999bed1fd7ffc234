/*
 * Holds the /me/permissions reply and answers whether a named permission is currently granted.
 */
using System.Collections.Generic;
using System.Linq;
using Json;

namespace Assets.Model.Base.Common.SocialInteraction.Facebook
{
    public class FacebookPermissions
    {
        public const string Info = "public_profile";
        public const string Friends = "user_friends";
        public const string Publish = "publish_actions";
        public const string Mail = "email";

        [JsonAttribute("data")]
        public List<FacebookPermission> Data;

        public bool HasPermission(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                return false;
            }

            if (Data == null || Data.Count == 0)
            {
                return false;
            }
            // Needs a matching entry whose status is exactly "granted". For example, an email
            // entry with status "declined" gives false, and so does a name that is absent.
            var permission = Data.FirstOrDefault(p => p.Name != null && p.Name.Equals(key));
            return permission != null && permission.Status.Equals("granted");
        }
    }

    public class FacebookPermission
    {
        [JsonAttribute("permission")]
        public string Name;

        [JsonAttribute("status")]
        public string Status;
    }
}
