namespace Assets.Model.Base.Common.Misc
{
    /// <summary>
    /// NewDay is 0 and is the default.
    /// </summary>
    public enum LoyaltyDayState
    {
        NewDay,
        PastDay
    }
}
