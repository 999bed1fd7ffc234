/*
 * Declares a result type for a login that carries the resulting AccessToken.
 */
namespace Facebook.Unity
{
    public interface ILoginResult : IResult
    {
        AccessToken AccessToken { get; }
    }
}
