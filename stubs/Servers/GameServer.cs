// Stand-in for the game's game server (one segment): checks each call's user, key, session and
// signature, signs its answers, signs the user in with the static data and the user it keeps for
// the account, shows another account's user to a visitor, takes a purchase as the call offers it
// and a boost at the price it names, and answers every other method with the plain result its
// command reads (no game rules: the client computes them itself), or with the answer a host set
// for the method's next call (for a sign-in, the parts of its answer that the host set; for a user
// call, with the user's data that the host set, as a full refresh of the user). The
// static data, the new user and the plain results come from the files in Data/.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Assets.Model.Base.Common.Errors;
using Assets.Model.Base.Gameplay.Alliances.Notes;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Locations.Notes;
using Assets.Model.Base.Gameplay.Login;
using Assets.Model.Base.Gameplay.Messages.Data;
using Assets.Model.Base.Gameplay.Payments;
using Assets.Model.Base.Gameplay.Quests.Data;
using Assets.Model.Base.Gameplay.Quests.GlobalMissions;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Users;
using Assets.Model.Base.Gameplay.Users.Data;
using Assets.Model.Base.Gameplay.Users.Notes;
using Assets.Model.Base.Network.GameServer.Dto;
using Assets.Model.Base.Network.GameServer.Utils.Signature;
using Json;
using Newtonsoft.Json.Linq;

namespace Servers
{
    public class GameServer : HttpStandIn
    {
        private const long RefreshTimeoutMs = 60000;
        private const long RefreshUserNoteTimeoutMs = 300000;
        private const int ChatMaxMessagesPerRoom = 100;

        private readonly Accounts _accounts;
        private readonly string _staticDataText;
        private readonly StaticData _staticData;
        private readonly string _staticDataHash;
        private readonly string _newUserText;
        private readonly JObject _plainResults;

        public GameServer(int port, Accounts accounts, string dataFolder)
            : base(port)
        {
            _accounts = accounts;
            _staticDataText = File.ReadAllText(Path.Combine(dataFolder, "static-data.json"));
            _staticData = _staticDataText.FromJsonStr<StaticData>(false);
            _staticDataHash = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(_staticDataText))).ToLowerInvariant();
            _newUserText = File.ReadAllText(Path.Combine(dataFolder, "new-user.json"));
            _plainResults = JObject.Parse(File.ReadAllText(Path.Combine(dataFolder, "plain-results.json")));
        }

        protected override string Answer(Call call)
        {
            var get = call.HttpMethod == "GET";
            var userId = get ? call.Query["uid"] : call.Header("signin-userId");
            var authKey = get ? call.Query["auth"] : call.Header("signin-authKey");
            var sign = get ? call.Query["sign"] : call.Header("sign-code");

            var account = _accounts.BySocialId(userId);
            if (account == null || account.GameAuthKey == null || account.GameAuthKey != authKey)
            {
                return Faults.Text(ErrorCode.Unknown, "Not authenticated", true);
            }

            var seed = call.Method + userId + authKey;
            if (!string.Equals(sign, SignatureUtils.GenerateRequestSignature(call.Body, seed), StringComparison.OrdinalIgnoreCase))
            {
                return Faults.Text(ErrorCode.Unknown, "Invalid request signature");
            }

            // A sign-in starts a new session; every other call must come in the current one.
            var session = call.Header("signin-session");
            if (call.Method != "SignIn2" && !string.IsNullOrEmpty(session) && session != account.SessionId)
            {
                return Faults.Text(ErrorCode.AnotherUserSessionIsActive, "Another session is active", true);
            }

            Log("{0}: {1}", account.Id, call.Method);
            string userData;
            var next = TakeNextAnswer(call.Method, out userData);
            if (next != null && (call.Method != "SignIn2" || next.StartsWith("e")))
            {
                return next.StartsWith("e") ? next : Signed(PlainAnswer(account, call, JToken.Parse(next), userData), seed);
            }
            switch (call.Method)
            {
                case "Client.GetStaticData":
                    // Read by the client without a signature.
                    return _staticDataText;
                case "SignIn2":
                    return Signed(SignIn(account, call.Body.FromJsonStr<SignInDto>(false), next), seed);
                case "VisitUser":
                    var visited = _accounts.BySocialId("pm" + call.Body.FromJsonStr<long>(false));
                    if (visited == null || visited.User == null)
                    {
                        return Faults.Text(ErrorCode.Generic_ObjectNotFound, "User not found");
                    }
                    lock (visited)
                    {
                        return Signed(visited.User.ToJsonStr(false), seed);
                    }
                case "Buy":
                    return Signed(PlainAnswer(account, call, Bought(account, JObject.Parse(call.Body)["o"])), seed);
                case "BuyBoost":
                    // The price that the call names, which the client compares with its own.
                    return Signed(PlainAnswer(account, call, new JObject { ["r"] = JObject.Parse(call.Body)["o"]["p"] }), seed);
            }
            return Signed(PlainAnswer(account, call, _plainResults[call.Method] ?? new JObject()), seed);
        }

        /// <summary>
        /// A purchase as the call offers it: the object bought keeps its id (a new one, sent
        /// without, gets the account's next), with the construction times that the client
        /// reckoned for it (troops are sent with none: a new order's first unit is trained in the
        /// static data's time of one), at the price that the call names, or, when it names none
        /// (a building or a technology), at the static data's price of the level bought, less the
        /// resources that the call buys for crystals (`.m`), at a crystal for each started lot of
        /// the black market's rate.
        /// </summary>
        private JObject Bought(Account account, JToken input)
        {
            var bought = input["o"];
            var id = (long)bought["i"];
            if (id <= 0)
            {
                lock (account)
                {
                    id = ++account.LastObjectId;
                }
            }
            var construction = bought["c"] as JObject;
            // The level bought is the next one, at the index of the object's level in the static data.
            var level = construction == null ? 0 : (int?)construction["l"] ?? 0;
            var saleable = _staticData.SceneObjectTypes.Find(t => t.Id == (int)bought["t"]).SaleableInfo;
            if (bought["ti"] is JObject)
            {
                var start = DateTime.UtcNow;
                var seconds = saleable.LevelInfos[0].ConstructionSeconds;
                construction = new JObject { ["s"] = JToken.Parse(start.ToJsonStr(false)), ["f"] = JToken.Parse(start.AddSeconds(seconds).ToJsonStr(false)) };
            }
            return new JObject
            {
                ["i"] = id,
                ["p"] = input["p"] as JObject ?? JObject.Parse(LessBought(saleable.LevelInfos[level].Price, input[".m"] as JObject).ToJsonStr(false)),
                ["t"] = construction == null ? null : construction["s"],
                ["f"] = construction == null ? null : construction["f"]
            };
        }

        private Resources LessBought(Resources price, JObject bought)
        {
            if (bought == null)
            {
                return price;
            }
            var resources = bought.ToString().FromJsonStr<Resources>(false);
            var crystals = _staticData.BlackMarketData.ResourcesPerGoldPrice
                .Sum(rate => Math.Ceiling(resources.Get(rate.Key) / rate.Value));
            return price.Clone().Substract(resources).Add(Resources.FromGoldMoney(crystals));
        }

        private static string Signed(string json, string seed)
        {
            return json + "!" + SignatureUtils.GenerateRequestSignature(json, seed);
        }

        /// <summary>
        /// The sign-in's answer, with the parts that the host set for it (JSON of the answer's
        /// shape, or null) in place of the server's own.
        /// </summary>
        private string SignIn(Account account, SignInDto input, string parts)
        {
            bool isNewUser;
            User user;
            lock (account)
            {
                isNewUser = account.User == null;
                if (isNewUser)
                {
                    account.User = _newUserText.FromJsonStr<User>(false);
                    account.User.Id = account.Id;
                    account.User.GameData.NormalizationTime = DateTime.UtcNow;
                    // Its daily quests are as refreshed when it is made.
                    account.User.GameData.QuestData.DailyData.LastRefreshTime = account.User.GameData.NormalizationTime;
                }
                if (input.UserSocialData != null)
                {
                    account.User.SocialData = input.UserSocialData;
                }
                account.SessionId = Accounts.NewKey();
                user = account.User;
            }
            Log("{0}: signed in{1}", account.Id, isNewUser ? " (new user)" : string.Empty);

            var knowsStaticData = input.KnownStaticDataHashes != null && input.KnownStaticDataHashes.Contains(_staticDataHash);
            var answer = new SignInResultDto2
            {
                SignInResult = new SignInResultDto
                {
                    ServerAddresses = new List<string> { Address },
                    SegmentId = 0,
                    SessionId = account.SessionId,
                    LocaleName = account.Locale,
                    StaticDataHash = _staticDataHash,
                    ServerTime = DateTime.UtcNow,
                    RefreshTimeoutMs = RefreshTimeoutMs,
                    ChatMaxMessagesPerRoom = ChatMaxMessagesPerRoom,
                    AutoRefreshEnabled = true,
                    IsNewUser = isNewUser,
                    User = user,
                    UserFriendIds = new List<long>(),
                    UserNotes = new List<UserNote>(),
                    SignInParameters = new List<string> { "k_e" },
                    LastGlobalMessages = new List<GlobalMessage>(),
                    LocationNotes = new List<LocationNote>(),
                    AllianceNotes = new List<AllianceNote>(),
                    GlobalMissionsClientData = new Dictionary<int, GlobalMissionUiData>(),
                    ResurrectionPrices = new Dictionary<int, double>(),
                    Quests = new List<Quest>(),
                    UnityProducts = new List<IapProduct>(),
                    // The store products that the game offers, which it then asks the store for.
                    MobilePrices = new List<IapProduct>
                    {
                        new IapProduct { PaymentBundleId = 1, ProductId = "crystals.1", GoldMoney = 100, Amount = 0.99, PurchaseTier = 1, Weight = 1, CurrencyCode = "USD" }
                    }
                },
                StaticData = knowsStaticData ? null : _staticData
            }.ToJsonStr(false);
            if (parts == null)
            {
                return answer;
            }
            var merged = JObject.Parse(answer);
            merged.Merge(JObject.Parse(parts));
            return merged.ToString(Newtonsoft.Json.Formatting.None);
        }

        /// <summary>
        /// The method's result (the plain one comes from Data/plain-results.json, which names
        /// those that are not an empty object), in the envelope of a user or an alliance call when
        /// the call came in one; a user call's envelope says that the user is now one revision on
        /// from the latest that the call knew or the account answered with, as after an edit, so
        /// that calls that crossed (an auto refresh and an edit) each move the user on. The auto
        /// refresh's own parts stand at the envelope's top level. The user's data, when given, goes
        /// in the user call's envelope, as a full refresh of the user.
        /// </summary>
        private string PlainAnswer(Account account, Call call, JToken value, string userData = null)
        {
            var body = string.IsNullOrEmpty(call.Body) || !call.Body.StartsWith("{") ? null : JObject.Parse(call.Body);
            if (body != null && body["r"] != null && body["t"] != null && body["j"] != null)
            {
                long revision;
                lock (account)
                {
                    account.UserRevision = Math.Max(account.UserRevision, (long)body["r"]) + 1;
                    revision = account.UserRevision;
                }
                var envelope = new ResponseDto<JToken>
                {
                    ServerTime = DateTime.UtcNow,
                    RefreshTimeoutMs = RefreshTimeoutMs,
                    RefreshUserNoteTimeoutMs = RefreshUserNoteTimeoutMs,
                    UserRevision = revision,
                    UserNormalizationTime = DateTime.UtcNow,
                    UserGameData = userData == null ? null : userData.FromJsonStr<UserGameData>(false),
                    Value = value
                }.ToJsonStr(false);
                // The auto refresh's answer is the envelope itself, with its parts beside the user's.
                if (call.Method != "AutoRefresh" || !(value is JObject))
                {
                    return envelope;
                }
                var merged = JObject.Parse(envelope);
                merged.Remove("o");
                merged.Merge(value);
                return merged.ToString(Newtonsoft.Json.Formatting.None);
            }
            if (body != null && body["i"] != null && body["r"] != null && body["t"] == null)
            {
                return new AllianceResponseDto<JToken>
                {
                    RefreshTimeoutMs = RefreshTimeoutMs,
                    RefreshUserNoteTimeoutMs = RefreshUserNoteTimeoutMs,
                    Value = value
                }.ToJsonStr(false);
            }
            return value.ToString(Newtonsoft.Json.Formatting.None);
        }
    }
}
