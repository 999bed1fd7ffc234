/*
 * One gold journal entry: its source, time and amount, plus a balance that may be left null.
 */
using System;
using Json;

namespace Assets.Model.Base.Gameplay.Stats
{
    public class GoldMoneyJournalRecord
    {
        [JsonAttribute("s")] public GoldMoneySource Source;
        [JsonAttribute("t")] public DateTime RecordTime;
        [JsonAttribute("a")] public double Amount;
        [JsonAttribute("b")] public double? Balance;
    }
}
