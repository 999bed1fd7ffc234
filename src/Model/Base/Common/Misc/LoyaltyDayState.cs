namespace Assets.Model.Base.Common.Misc
{
    /// <summary>
    /// NotAchieved is 0 and is the default.
    /// </summary>
    public enum LoyaltyDayState
    {
        NotAchieved,
        Achieved
    }
}
