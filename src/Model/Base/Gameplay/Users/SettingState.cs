namespace Assets.Model.Base.Gameplay.Users {
    public enum SettingState {
        /// <summary>
        /// Undefined is 0, so a default-initialised field holds neither on nor off.
        /// </summary>
        Undefined = 0,
        /// <summary>
        /// Off
        /// </summary>
        Disabled = 1,
        /// <summary>
        /// On
        /// </summary>
        Enabled = 2
    }
}
