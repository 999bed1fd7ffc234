namespace Assets.Views.Base.Common.Misc
{
    public enum PlatformScale
    {
        /// <summary>
        /// Auto is 0, so an unset field means Auto.
        /// </summary>
        Auto = 0,
        Sd = 1,
        Hd = 2,
    }
}
