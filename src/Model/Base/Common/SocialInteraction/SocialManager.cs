/*
 * Holds one manager per social service and passes Clear to all three and Init to the Google Play
 * and Facebook managers. It also picks a display name for the user, trying the services in a fixed
 * order and then an id-based fallback.
 */
namespace Assets.Model.Base.Common.SocialInteraction
{
    using Assets.Model.Base.Common;
    using Assets.Model.Base.Common.Logging;
    using Assets.Model.Base.Common.SocialInteraction.Facebook;

    public class SocialManager
    {
        private static readonly ILog Log = LogManager.GetLogger(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType);

        public readonly GameCenterManager GameCenter = new GameCenterManager();
        public readonly GooglePlayManager GooglePlay = new GooglePlayManager();
        public readonly FacebookManager Facebook = new FacebookManager();

        public void Init()
        {
            GooglePlay.Init();
            Facebook.Init();
        }

        public string GetName()
        {
            // Facebook's name wins only when logged in and the name is non-empty; otherwise the
            // GameCenter name is used, which may be null.
            var name = Facebook.IsLoggedIn && Facebook.AccountInfo != null && !string.IsNullOrEmpty(Facebook.AccountInfo.Name) ? Facebook.AccountInfo.Name : GameCenter.UserName;
            // Last fallback: with no Facebook name and a null GameCenter name, a SocialId of 42
            // gives "User #42".
            return name ?? ("User #" + AppModel.Settings.AuthServer.Credentials.SocialId);
        }

        public void Clear()
        {
            GameCenter.Clear();
            GooglePlay.Clear();
            Facebook.Clear();
        }

    }
}
