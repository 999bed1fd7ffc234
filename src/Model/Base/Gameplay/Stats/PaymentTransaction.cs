/*
 * Holds a transaction id, date and refund flag; static helpers split dot-separated transaction
 * strings into their parts.
 */
using System;
using Json;

namespace Assets.Model.Base.Gameplay.Stats
{
    public class PaymentTransaction
    {
        [JsonAttribute("i")] public string TransactionId;
        [JsonAttribute("d")] public DateTime Date;
        [JsonAttribute("r")] public bool Refunded;

        /// <summary>
        /// Returns the text before the first dot, so "a.b.c" gives "a"; the input must contain a
        /// dot.
        /// </summary>
        public static string ParseUid(string txn)
        {
            return txn.Substring(0, txn.IndexOf("."));
        }

        /// <summary>
        /// Returns the third dot-separated part, so "a.b.c.d" gives "c"; input with fewer than
        /// three parts gives null.
        /// </summary>
        public static string ParseAdditionalParam(string txn)
        {
            var parts = txn.Split('.');
            if (parts.Length < 3)
                return null;
            return parts[2];
        }
    }
}
