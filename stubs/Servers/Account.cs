// Stand-in for the game's servers: one player account as the servers keep it in memory: the
// auth server's social id and key, the game server's key, seed and session, and the user.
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

        public User User;

        public string SocialId
        {
            get { return "pm" + Id; }
        }
    }
}
