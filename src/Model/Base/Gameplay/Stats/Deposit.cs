/*
 * Holds one deposit as serialized data: its id, type, flag and time, the amount paid, the gold
 * added and bonus gold granted, the user's level at that point, and payment and order id strings.
 */
using System;
using Json;

namespace Assets.Model.Base.Gameplay.Stats
{
    public class Deposit
    {
        [JsonAttribute("i")] public int DepositId;
        [JsonAttribute("t")] public DepositType Type;
        [JsonAttribute("f")] public DepositFlag Flag;
        [JsonAttribute("d")] public DateTime Time;
        [JsonAttribute("v")] public double Amount;
        [JsonAttribute("g")] public long AddedGoldMoney;
        [JsonAttribute("b")] public long BonusGoldMoney;
        [JsonAttribute("l")] public int UserLevel;
        [JsonAttribute("p")] public string FbPaymentId;
        [JsonAttribute("o")] public string OrderId;
    }
}
