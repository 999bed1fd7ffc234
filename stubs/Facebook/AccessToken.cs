// Stand-in for the Facebook SDK's AccessToken (Facebook.Unity). No one is ever logged in, so
// there is no current token.
namespace Facebook.Unity
{
    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; private set; }

        public string TokenString { get; private set; }

        public string UserId { get; private set; }
    }
}
