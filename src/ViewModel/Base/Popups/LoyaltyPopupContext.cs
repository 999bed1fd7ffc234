/*
 * Fills a loyalty reward popup from its State. When Bonus is positive, it shows the current day,
 * that day's reward and the per-day bonuses for five days, read from static data. A zero or
 * negative Bonus leaves every property untouched.
 */
using Assets.Model.Base.Common.Errors;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Static;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;

using JetBrains.Annotations;

namespace Assets.ViewModel.Base.Popups
{
    public class LoyaltyPopupContext : PopupContext<LoyaltyPopupContext.State>
    {
        public readonly IntProperty CurrentDay = new IntProperty();
        public readonly IntProperty CurrentDayReward = new IntProperty();
        public readonly IntProperty Day1Reward = new IntProperty();
        public readonly IntProperty Day2Reward = new IntProperty();
        public readonly IntProperty Day3Reward = new IntProperty();
        public readonly IntProperty Day4Reward = new IntProperty();
        public readonly IntProperty Day5Reward = new IntProperty();

        public class State
        {
            public int Bonus;
            public int Index;
        }

        protected override void Set()
        {
            if (CurrentState.Bonus > 0)
            {
                // Index counts from zero: inside 0..LoaltyProgramDays it shows as Index+1 (Index 2
                // gives day 3), and anything outside falls back to day 1.
                CurrentDay.Set(CurrentState.Index <= StaticData.Current.LoaltyProgramDays && CurrentState.Index >= 0 ? CurrentState.Index + 1 : 1);
                CurrentDayReward.Set(CurrentState.Bonus);
                // LoyaltyEveryDayBonuses must hold at least five entries, or this indexing throws.
                Day1Reward.Set(StaticData.Current.LoyaltyEveryDayBonuses[0]);
                Day2Reward.Set(StaticData.Current.LoyaltyEveryDayBonuses[1]);
                Day3Reward.Set(StaticData.Current.LoyaltyEveryDayBonuses[2]);
                Day4Reward.Set(StaticData.Current.LoyaltyEveryDayBonuses[3]);
                Day5Reward.Set(StaticData.Current.LoyaltyEveryDayBonuses[4]);
            }
        }

        [UsedImplicitly]
        public void ClosePopup()
        {
            Close(false);
        }
    }
}
