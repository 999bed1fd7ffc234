/*
 * Declares a result type for a token refresh that carries the refreshed AccessToken.
 */
namespace Facebook.Unity
{
    public interface IAccessTokenRefreshResult : IResult
    {
        AccessToken AccessToken { get; }
    }
}
