namespace Assets.Model.Base.Gameplay.Login
{
    /// <summary>
    /// Asking the player to rate the app.
    /// </summary>
    public static class AppRate
    {
        /// <summary>
        /// The sign-in reply's advice on whether to ask now.
        /// </summary>
        public enum AppRateRecomendation
        {
            None = 0,
            Recommended = 1
        }
    }
}
