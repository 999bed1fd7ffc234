namespace Assets.Model.Base.Common.Misc
{
    /// <summary>
    /// The numbers in each summary show the display shape for that mode, not fixed values.
    /// </summary>
    public enum DateFormatModes
    {
        /// <summary>
        /// 2 days, 23:23:32 or 12 hours, 00:23:12
        /// </summary>
        Short,
        /// <summary>
        /// 1 day, 22 hours, 30 minutes, 40 secs 
        /// </summary>
        Full,
        /// <summary>
        /// 1 day 22 hours 30 minutes, 
        /// </summary>
        WithoutSeconds,
        /// <summary>
        /// 11 hours 23 minutes 10 seconds
        /// </summary>
        ThreeValues
    }
}
