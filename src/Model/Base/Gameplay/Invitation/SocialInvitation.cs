/*
 * Serializable record of one social invitation entry: a social id, an optional game user id, a
 * display name, an optional date and an avatar URL, stored under one-letter JSON keys.
 */
using System;
using Json;
using Assets.Model.Base.Gameplay.Users;
using UnityEngine;

namespace Assets.Model.Base.Gameplay.Invitation
{
    public class SocialInvitation
    {
        [JsonAttribute("i")]
        public string UserSocialId;
        [JsonAttribute("u")]
        public long? UserId;
        [JsonAttribute("n")]
        public string Name;
        [JsonAttribute("d")]
        public DateTime? Date;
        [JsonAttribute("p")]
        public string AvatarUrl;
    }
}
