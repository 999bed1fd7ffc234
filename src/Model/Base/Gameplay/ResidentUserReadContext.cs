namespace Assets.Model.Base.Gameplay
{
    /// <summary>
    /// Read access to a visited player's user (a resident wrapper), held in
    /// AppModel.ResidentUserContext for as long as the visit lasts. It takes no lock and never
    /// becomes UserReadContext.Current, so the player's own contexts open and close as before.
    /// </summary>
    public class ResidentUserReadContext : UserReadContext
    {
        public ResidentUserReadContext(UserWrapper wrapper)
        {
            Wrapper = wrapper;
            GameData = wrapper.User.GameData;
            SocialData = wrapper.User.SocialData;
        }
    }
}
