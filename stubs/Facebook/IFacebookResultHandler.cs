// Stand-in for the Facebook SDK's IFacebookResultHandler (Facebook.Unity), the base of
// IMobileFacebookResultHandler.
namespace Facebook.Unity
{
    internal interface IFacebookResultHandler
    {
    }
}
