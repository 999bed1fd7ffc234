using System;
using System.Collections.Generic;
using Assets.Model.Base.Common.Settings;
using Json;

namespace Assets.Model.Base.Gameplay.Login
{
    /// <summary>
    /// Keeps what authentication needs between launches in the local settings: the credentials of
    /// each kind of account, the client record and the IPv4 connect failure flag.
    /// </summary>
    public static class AuthenticateUtils
    {
        private const string CredentialsKeyFormat = "AuthCredentials{0}";
        private const string ClientDataKey = "AuthClientData";
        private const string Ip4ConnectFailureKey = "AuthIp4ConnectFailure";

        public enum AccountType
        {
            Anonymous,
            Authorized,
            Guest,
            Social
        }

        /// <summary>
        /// Null credentials delete what was stored for that kind of account.
        /// </summary>
        public static void SaveCredentials(AccountType accountType, AuthServerUserCredentials credentials = null)
        {
            var local = AppModel.Settings.Local;
            var key = string.Format(CredentialsKeyFormat, accountType);

            if (credentials == null)
            {
                local.DeleteKey(key);
            }
            else
            {
                local.SetString(key, JsonMain.ToJsonStr(credentials));
            }
            local.Save();
        }

        /// <summary>
        /// The account the next authentication starts from: the one marked for Facebook, else the
        /// social one, else the guest one; null when none is stored.
        /// </summary>
        public static AuthServerUserCredentials LoadCredentials()
        {
            foreach (var accountType in new[] { AccountType.Authorized, AccountType.Social, AccountType.Guest })
            {
                var json = AppModel.Settings.Local.GetString(string.Format(CredentialsKeyFormat, accountType));
                if (!string.IsNullOrEmpty(json))
                {
                    return JsonMain.FromJsonStr<AuthServerUserCredentials>(json);
                }
            }
            return null;
        }

        /// <summary>
        /// A device with nothing stored gets a new record with a new client GUID; it is stored by
        /// SaveClientData after the first successful authentication.
        /// </summary>
        public static ClientData LoadClientData()
        {
            var json = AppModel.Settings.Local.GetString(ClientDataKey);
            var clientData = string.IsNullOrEmpty(json) ? null : JsonMain.FromJsonStr<ClientData>(json);

            if (clientData == null)
            {
                clientData = new ClientData();
            }
            if (clientData.Accounts == null)
            {
                clientData.Accounts = new List<AuthServerUserCredentials>();
            }
            if (string.IsNullOrEmpty(clientData.ClientGUID))
            {
                clientData.ClientGUID = Guid.NewGuid().ToString();
            }
            return clientData;
        }

        public static void SaveClientData(ClientData clientData)
        {
            var local = AppModel.Settings.Local;
            local.SetString(ClientDataKey, JsonMain.ToJsonStr(clientData));
            local.Save();
        }

        /// <summary>
        /// Puts the account into the record, in place of the stored one with the same social id.
        /// </summary>
        public static ClientData PushCredentialsToClientData(ClientData clientData, AuthServerUserCredentials credentials)
        {
            clientData.Accounts.RemoveAll(a => a.SocialId == credentials.SocialId);
            clientData.Accounts.Add(credentials);
            return clientData;
        }

        public static void SaveIp4ConnectFailure(bool failure)
        {
            var local = AppModel.Settings.Local;
            local.SetInt(Ip4ConnectFailureKey, failure ? 1 : 0);
            local.Save();
        }

        public static bool LoadIp4ConnectFailureInfo()
        {
            return AppModel.Settings.Local.GetInt(Ip4ConnectFailureKey) != 0;
        }

        /// <summary>
        /// Compares dotted versions number by number ("1.10" is after "1.9"); a missing part counts
        /// as 0 and a part that is not a number as -1. Negative, zero or positive as with
        /// string.Compare.
        /// </summary>
        public static int CompareVersions(string first, string second)
        {
            var a = (first ?? string.Empty).Split('.');
            var b = (second ?? string.Empty).Split('.');

            for (var i = 0; i < Math.Max(a.Length, b.Length); i++)
            {
                var x = i < a.Length ? ParsePart(a[i]) : 0;
                var y = i < b.Length ? ParsePart(b[i]) : 0;
                if (x != y)
                {
                    return x.CompareTo(y);
                }
            }
            return 0;
        }

        private static int ParsePart(string part)
        {
            int value;
            if (part.Length == 0)
            {
                return 0;
            }
            return int.TryParse(part, out value) ? value : -1;
        }
    }
}
