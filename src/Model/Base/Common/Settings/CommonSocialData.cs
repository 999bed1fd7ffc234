/*
 * Pairs social user data with a list of friend id strings, with no logic.
 */
namespace Assets.Model.Base.Common.Settings
{
    using System.Collections.Generic;
    using Assets.Model.Base.Gameplay.Users.Data;

    public class CommonSocialData
    {
        public UserSocialData Data;
        public List<string> FriendIds;
    }
}
