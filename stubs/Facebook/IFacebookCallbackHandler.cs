// Stand-in for the Facebook SDK's IFacebookCallbackHandler (Facebook.Unity), the base of
// IMobileFacebookCallbackHandler.
namespace Facebook.Unity
{
    internal interface IFacebookCallbackHandler
    {
    }
}
