/*
 * Defines a closed set of named marker objects. The constructor is private, so outside code can
 * use only the static instances below and tell them apart by reference, with Tag as a readable
 * label.
 */
namespace Assets.Model.Base.Common
{
    public class GlobalEventGameLoadingProgress
    {
        private GlobalEventGameLoadingProgress(string tag = null) { Tag = tag;}

        /// <summary>
        /// Each instance's Tag is the string passed here, which need not match the field name;
        /// GameCenterLogin, for example, carries "GameCenter".
        /// </summary>
        public static readonly GlobalEventGameLoadingProgress Reset             = new GlobalEventGameLoadingProgress("Reset");
        public static readonly GlobalEventGameLoadingProgress GameCenterLogin   = new GlobalEventGameLoadingProgress("GameCenter");
        public static readonly GlobalEventGameLoadingProgress CheckCredentials  = new GlobalEventGameLoadingProgress("CheckCredentials");
        public static readonly GlobalEventGameLoadingProgress Authenticating    = new GlobalEventGameLoadingProgress("Authenticating");
        public static readonly GlobalEventGameLoadingProgress Authenticated     = new GlobalEventGameLoadingProgress("Authenticated");
        public static readonly GlobalEventGameLoadingProgress BundlesLoading    = new GlobalEventGameLoadingProgress("BundlesLoading");
        public static readonly GlobalEventGameLoadingProgress SingIn            = new GlobalEventGameLoadingProgress("SingIn");
        public static readonly GlobalEventGameLoadingProgress Redirecting       = new GlobalEventGameLoadingProgress("Redirecting");
        public static readonly GlobalEventGameLoadingProgress ModelStarting     = new GlobalEventGameLoadingProgress("ModelStarting");
        public static readonly GlobalEventGameLoadingProgress ModelStarted      = new GlobalEventGameLoadingProgress("ModelStarted");
        public static readonly GlobalEventGameLoadingProgress MainSceneLoading  = new GlobalEventGameLoadingProgress("MainSceneLoading");

        /// <summary>
        /// Tag is a public writable field, so reassigning it changes the label for every holder of
        /// that shared instance; comparisons by reference are unaffected.
        /// </summary>
        public string Tag;
    }
}
