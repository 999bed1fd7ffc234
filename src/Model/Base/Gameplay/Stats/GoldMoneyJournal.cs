/*
 * Keeps gold money movements as two serialized lists of records, one for income and one for
 * spending.
 */
using System.Collections.Generic;
using Json;

namespace Assets.Model.Base.Gameplay.Stats
{
    public class GoldMoneyJournal
    {
        [JsonAttribute("i")] public List<GoldMoneyJournalRecord> IncomeRecords;
        [JsonAttribute("s")] public List<GoldMoneyJournalRecord> SpendingRecords;
    }
}
