// Stand-in for the game's servers: one player account as the servers keep it in memory: the
// auth server's social id and key, the game server's key, seed and session, the user's revision
// and last object id, and the user.
using Assets.Model.Base.Gameplay.Users;

namespace Servers
{
    public class Account
    {
        public long Id;
        public string AuthSecurityKey;
        public string DeviceId;
        public string Locale;

        public string GameAuthKey;
        public string GameAuthSeed;
        public string SessionId;
        /// <summary>
        /// The user's revision that the game server last answered with.
        /// </summary>
        public long UserRevision;
        /// <summary>
        /// The id that the game server last gave an object the user bought.
        /// </summary>
        public long LastObjectId = 100000;

        public User User;

        public string SocialId
        {
            get { return "pm" + Id; }
        }
    }
}
