// Stand-in for the Facebook SDK's ResultContainer (Facebook.Unity), the type that
// IMobileFacebookResultHandler receives.
namespace Facebook.Unity
{
    internal class ResultContainer
    {
    }
}
