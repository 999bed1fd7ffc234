/*
 * Collects game-server connection state over two login steps. The authentication result sets the
 * cluster, social id and auth key, and picks a random segment of that cluster. The later sign-in
 * result fills user, session and locale data, replaces the segments with the server's list and
 * index, and sets the refresh timing and content URL. GameServerCredentials is created once in the
 * constructor, so both Update overloads change the same instance.
 */
namespace Assets.Model.Base.Common.Settings
{
    using Assets.Model.Base.Gameplay.Login;

    public class GameServerSettings
    {
        public GameCluster Cluster;
        public GameServerCredentials Credentials;
        public ServerSegmentSettings Segments;
        public bool AutoRefreshEnabled;
        public int UserRefreshTimeoutSec;
        public bool FirstSignInToday;

        public GameServerSettings(string clientVersion, string locale)
        {
            Credentials = new GameServerCredentials { ClientVersion = clientVersion, Locale = locale };
        }

        public string GameId { get; private set; }

        public string ClusterGroup { get; private set; }

        public string ContentUrl { get; private set; }

        public string ContentAddress
        {
            set { ContentUrl = Assets.Model.Base.Network.GameServer.Utils.UrlUtil.MakeUrl(value); }
        }

        public void Update(SignInResultDto dto)
        {
            Credentials.Update(dto);
            Segments = new ServerSegmentSettings(dto.ServerAddresses, dto.SegmentId);
            GameId = dto.GameId;
            ClusterGroup = dto.ClusterGroup;
            AutoRefreshEnabled = dto.AutoRefreshEnabled;
            // Converts milliseconds to whole seconds, truncating: 2500 ms gives 2 and 999 ms gives
            // 0.
            UserRefreshTimeoutSec = (int)(dto.RefreshTimeoutMs/1000);
            ContentAddress = dto.ContentAddress;
            FirstSignInToday = dto.FirstSignInToday;
        }

        public void Update(AuthenticateCmd.Output dto)
        {
            Cluster = dto.Cluster;
            if (Cluster == null)
            {
                // Thrown before credentials or segments change, so they keep their old values,
                // although Cluster itself is already null.
                throw new System.NullReferenceException("Cant find currnet cluster data in AuthenticateCmd result");
            }

            Credentials.Update(dto);
            // Next(Count) returns 0 to Count-1, so 3 addresses give index 0, 1 or 2; an empty list
            // gives 0, and the constructor then throws.
            Segments = new ServerSegmentSettings(Cluster.SegmentAddresses, new System.Random().Next(Cluster.SegmentAddresses.Count));
        }
    }

    public class GameServerCredentials
    {
        public const string SocialIdFormat = "pm{0}";

        public string UserSocialId;
        public string AuthKey;
        public string AuthSeed;
        public string ClientVersion;
        public string Locale;
        public long UserId;
        public string SessionId;
        public int LastClientVersion;

        public void Update(AuthenticateCmd.Output dto)
        {
            // An authentication id of 42 produces the social id pm42.
            UserSocialId = string.Format(SocialIdFormat, dto.Id);
            AuthKey = dto.GameAuthKey;
            AuthSeed = dto.GameAuthSeed;
        }


        public void UpdateLocale(string locale)
        {
            Locale = locale;
        }

        public void Update(SignInResultDto dto)
        {
            Locale = dto.LocaleName;
            UserId = dto.User.Id;
            SessionId = dto.SessionId;
            LastClientVersion = dto.LastClientVersion;
        }
    }
}
