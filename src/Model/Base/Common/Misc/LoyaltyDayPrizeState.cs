/*
 * Prize state for a loyalty day; Unavailable is 0 and the default.
 */
namespace Assets.Model.Base.Common.Misc
{
    public enum LoyaltyDayPrizeState
    {
        Unavailable,
        Available,
        Received
    }
}
