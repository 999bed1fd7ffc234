/*
 * Fills one reward line of a daily quest. Set stores the reward kind as RewardIndex and formats
 * Quantity by kind, then returns the same context so calls can be chained.
 */
using Assets.Model.Base.Common.Misc;
using Assets.Model.Base.Gameplay.Shop.BlackMarket.Data;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;

namespace Assets.ViewModel.Base.Forms.DailyQuests
{
    public class DailyQuestRewardItemContext : SimpleContext
    {
        /// <summary>
        /// Numbered from 0 in declaration order, and RewardIndex stores these ints, so reordering
        /// changes the index the view receives.
        /// </summary>
        public enum RewardType
        {
            Uranium =  0,
            Titanite,    
            Money,       
            GoldMoney,   
            BlackCrystals,
            Experience,  
            VipActivator,
            Gem,
        }

        public readonly IntProperty RewardIndex    = new IntProperty();
        public readonly StringProperty Quantity      = new StringProperty();
        public readonly IntProperty ItemCount        = new IntProperty();

        public DailyQuestRewardItemContext Set(RewardType rewardType, double quantity, int count = 1, ChestData data = null)
        {
            RewardIndex.Set( (int)rewardType );

            switch (rewardType)
            {
                // Here quantity is a duration in seconds, e.g. 3600 shown as a full-format
                // one-hour string; only this case writes count to ItemCount.
                case RewardType.VipActivator:
                {
                    Quantity.Set(DateFormatHelper.GetDateTimeString(System.TimeSpan.FromSeconds(quantity), DateFormatModes.Full));
                    ItemCount.Set(count);
                }
                break;

                // Gem sets only RewardIndex, leaving Quantity and ItemCount unchanged.
                case RewardType.Gem:
                {
                    break;
                }
                
                default:
                {
                    Quantity.Set(quantity);
                }
                break;
            }

            return this;
        }
    }

}
