/*
 * Maps a user's daily loyalty progress to UI states. A day is achieved once the current day has
 * reached it, and an achieved day's prize is Available while DayWithPrize reports it and Received
 * otherwise. The program is available only when loyalty data exists.
 */
namespace Assets.Model.Base.Common.Misc
{
    using Assets.Model.Base.Gameplay;
    using Gameplay.LoyalityProgram.Data;

    public static class DailyLoyaltyHelper
    {
        public static LoyaltyDayState GetLoyaltyState(UserReadContext user, LoyalityProgramDay day)
        {
            // The current day itself counts as achieved; only later days are not.
            return day.Day > user.LoyalityProgram.CurrentDay ? LoyaltyDayState.NotAchieved : LoyaltyDayState.Achieved;
        }

        public static LoyaltyDayPrizeState GetLoyaltyPrizeState(UserReadContext user, LoyalityProgramDay day, LoyaltyDayState dayState)
        {
            if (dayState == LoyaltyDayState.NotAchieved)
                return LoyaltyDayPrizeState.Unavailable;

            return user.LoyalityProgram.DayWithPrize(day.Day) ? LoyaltyDayPrizeState.Available : LoyaltyDayPrizeState.Received;
        }

        public static DailyLoyaltyProgramState GetDailyLoyaltyProgramState(UserReadContext user)
        {
            return user.LoyalityProgram.HasData ? DailyLoyaltyProgramState.Available : DailyLoyaltyProgramState.Unavailable;
        }
    }
}
