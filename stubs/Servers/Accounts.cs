// Stand-in for the game's servers: the accounts both servers share, kept in memory for the run.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;

namespace Servers
{
    public class Accounts
    {
        private readonly Dictionary<long, Account> _byId = new Dictionary<long, Account>();
        private long _lastId = 1000;

        /// <summary>
        /// The account of a social id and its key; an id this run has not seen is taken as given
        /// (the client keeps its account between runs, the stand-in does not). A wrong key gives
        /// null.
        /// </summary>
        public Account Find(long id, string key)
        {
            lock (_byId)
            {
                Account account;
                if (!_byId.TryGetValue(id, out account))
                {
                    account = new Account { Id = id, AuthSecurityKey = key };
                    _byId.Add(id, account);
                    _lastId = Math.Max(_lastId, id);
                }
                return account.AuthSecurityKey == key ? account : null;
            }
        }

        /// <summary>
        /// The guest account of a device, made on its first call.
        /// </summary>
        public Account ForDevice(string deviceId)
        {
            lock (_byId)
            {
                var account = string.IsNullOrEmpty(deviceId) ? null : _byId.Values.FirstOrDefault(a => a.DeviceId == deviceId);
                if (account == null)
                {
                    account = new Account { Id = ++_lastId, AuthSecurityKey = NewKey(), DeviceId = deviceId };
                    _byId.Add(account.Id, account);
                }
                return account;
            }
        }

        /// <summary>
        /// The account named by the game server's "pm{id}" social id.
        /// </summary>
        public Account BySocialId(string socialId)
        {
            long id;
            if (socialId == null || !socialId.StartsWith("pm") || !long.TryParse(socialId.Substring(2), out id))
            {
                return null;
            }
            lock (_byId)
            {
                Account account;
                return _byId.TryGetValue(id, out account) ? account : null;
            }
        }

        public static string NewKey()
        {
            return Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
        }
    }
}
