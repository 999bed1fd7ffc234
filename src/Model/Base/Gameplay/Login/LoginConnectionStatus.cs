/*
 * Tracks recent sign-in failures in one shared list of UTC times, and every access to it is made
 * under a lock on that list. OnError adds the current time and OnOk clears the whole list. Entries
 * older than five minutes are pruned before each read or add, so GetTimeout only counts recent
 * failures.
 */
using System;
using System.Collections.Generic;

namespace Assets.Model.Base.Gameplay.Login
{
    public static class LoginConnectionStatus
    {
        private const int MaxErrorsInRow = 3;
        private const int MaxTimeMinutes = 5;
        private const int Timeout = 30000;
        private static readonly List<DateTime> LastClicksTimes = new List<DateTime>();

        public static int GetTimeout()
        {
            lock (LastClicksTimes)
            {
                Clear();
                // Needs more than three failures within the last five minutes. With four recorded
                // it returns 30000; with three it returns 0.
                return LastClicksTimes.Count > MaxErrorsInRow ? Timeout : 0;
            }
        }

        public static void OnOk()
        {
            lock (LastClicksTimes)
            {
                LastClicksTimes.Clear();
            }
        }

        public static void OnError()
        {
            lock (LastClicksTimes)
            {
                Clear();
                LastClicksTimes.Add(DateTime.UtcNow);
            }
        }

        private static void Clear()
        {
            LastClicksTimes.RemoveAll(d => d < DateTime.UtcNow - TimeSpan.FromMinutes(MaxTimeMinutes));
        }
    }
}
