/*
 * Serializable record of stored accounts and a client GUID, written under the one-letter JSON keys
 * shown.
 */
namespace Assets.Model.Base.Common.Settings
{
    using System.Collections.Generic;

    using Assets.Model.Base.Gameplay.Login;
    using Json;

    public class ClientData
    {
        [JsonAttribute("a")]
        public List<AuthServerUserCredentials> Accounts;

        [JsonAttribute("g")]
        public string ClientGUID;
    }
}
