/*
 * Holds the client's state for the authentication server: its URL, a cached IPv4 connect-failure
 * flag, the current user credentials and a cluster to preselect. Update creates or refreshes the
 * credentials from an authentication result and clears any pending selection. ResetCredentialsTo
 * records the current cluster, saves replacement credentials and drops the in-memory ones, so
 * Credentials must be non-null when it is called.
 */
namespace Assets.Model.Base.Common.Settings
{
    using Assets.Model.Base.Gameplay.Login;

    public class AuthServerSettings
    {
        public string AuthUrl;
        public bool NameResolutionFailure;
        public bool Ip4ConnectFailure;

        public AuthServerUserCredentials Credentials;

        public int? ServerToSelect;

        public AuthServerSettings(string authUrl)
        {
            this.AuthUrl = authUrl;
            // Read through AuthenticateUtils at construction instead of defaulting to false.
            this.Ip4ConnectFailure = AuthenticateUtils.LoadIp4ConnectFailureInfo();
        }

        public void Update(AuthenticateCmd.Output dto)
        {
            if (Credentials == null)
            {
                Credentials = new AuthServerUserCredentials();
            }

            Credentials.Update(dto);
            ServerToSelect = null;
        }

        public void ResetCredentialsTo(AuthenticateUtils.AccountType accountType)
        {
            // Read before Credentials is set to null below; if Credentials is null, for example
            // before any Update, this line throws.
            ServerToSelect = Credentials.ClusterId;

            switch (accountType)
            {
                case AuthenticateUtils.AccountType.Anonymous:
                case AuthenticateUtils.AccountType.Guest:
                    AuthenticateUtils.SaveCredentials(AuthenticateUtils.AccountType.Authorized);
                    break;
                case AuthenticateUtils.AccountType.Authorized:
                    AuthenticateUtils.SaveCredentials(
                        AuthenticateUtils.AccountType.Authorized,
                        new AuthServerUserCredentials { ShouldUseFacebook = true });
                    break;
            }

            Credentials = null;
        }
    }
}
