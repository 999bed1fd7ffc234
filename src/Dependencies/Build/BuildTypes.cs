namespace Assets.Dependencies.Build
{
    /// <summary>
    /// Values of BuildConfig.TargetBuildType; plain ints, since the Adjust app tokens are keyed by
    /// int.
    /// </summary>
    public static class BuildTypes
    {
        public const int Android = 0;
        public const int IOS = 1;
        public const int Brazil = 2;
        public const int Amazon = 3;
    }
}
