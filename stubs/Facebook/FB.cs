// Stand-in for the Facebook SDK's FB (Facebook.Unity). It initialises, but off a device no one is
// ever logged in: a login dialog answers cancelled, and each Graph or app request answers failed,
// each through its callback.
using System.Collections.Generic;

namespace Facebook.Unity
{
    public static class FB
    {
        private const string NotLoggedIn = "Not logged in: Facebook is not available off a device";

        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn { get { return false; } }

        public static string AppId { get; private set; }

        /// <summary>
        /// Only the app id is kept and the SDK is marked initialised. The other arguments are
        /// ignored, including onHideUnity, which the Facebook SDK calls when its own dialogs cover
        /// or uncover the game.
        /// </summary>
        public static void Init(string appId, bool cookie, bool logging, bool status, bool xfbml,
            bool frictionlessRequests, string authResponse, string javascriptSDKLocale,
            HideUnityDelegate onHideUnity, InitDelegate onInitComplete)
        {
            AppId = appId;
            IsInitialized = true;
            if (onInitComplete != null)
            {
                onInitComplete();
            }
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions,
            FacebookDelegate<ILoginResult> callback)
        {
            if (callback != null)
            {
                callback(UnavailableResult.Cancel());
            }
        }

        public static void LogOut()
        {
        }

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback,
            IDictionary<string, string> formData = null)
        {
            if (callback != null)
            {
                callback(UnavailableResult.Fail(NotLoggedIn));
            }
        }

        public static void AppRequest(string message, IEnumerable<string> to, IEnumerable<object> filters,
            IEnumerable<string> excludeIds, int? maxRecipients, string data, string title,
            FacebookDelegate<IAppRequestResult> callback)
        {
            if (callback != null)
            {
                callback(UnavailableResult.Fail(NotLoggedIn));
            }
        }
    }
}
