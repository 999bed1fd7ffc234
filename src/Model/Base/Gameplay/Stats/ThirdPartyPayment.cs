/*
 * Records a payment with its deposit type, its own flag type, time, amount, added and bonus gold
 * and user level, the same figures a deposit carries but with no ids.
 */
using System;
using Json;

namespace Assets.Model.Base.Gameplay.Stats
{
    public class ThirdPartyPayment
    {
        [JsonAttribute("t")] public DepositType Type;
        [JsonAttribute("f")] public ThirdPartyPaymentFlag Flag;
        [JsonAttribute("d")] public DateTime Time;
        [JsonAttribute("v")] public double Amount;
        [JsonAttribute("g")] public long AddedGoldMoney;
        [JsonAttribute("b")] public long BonusGoldMoney;
        [JsonAttribute("l")] public int UserLevel;

        /// <summary>
        /// Assigns each argument to its matching field without checks, so values such as zero or
        /// negative amounts are stored as given.
        /// </summary>
        public ThirdPartyPayment(DepositType type, ThirdPartyPaymentFlag flag, DateTime time,
                                 double amount, long addedGoldMoney, long bonusGoldMoney, int userLevel)
        {
            Type = type;
            Flag = flag;
            Time = time;
            Amount = amount;
            AddedGoldMoney = addedGoldMoney;
            BonusGoldMoney = bonusGoldMoney;
            UserLevel = userLevel;
        }
    }
}
