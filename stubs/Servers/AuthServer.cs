// Stand-in for the game's auth server: checks a device's or an account's credentials, gives the
// account its keys for the game server and names the game server to play on (the stand-in game
// server of the same program). An empty bundle manifest: there are no bundles to download. A
// method's next call gets the answer a host set for it, if any.
using System;
using System.Collections.Generic;
using Assets.Model.Base.Common.Errors;
using Assets.Model.Base.Gameplay.Login;
using Assets.Model.Base.Gameplay.Login.Bundles;
using Assets.Model.Base.Network.GameServer.Utils.Signature;
using Json;

namespace Servers
{
    public class AuthServer : HttpStandIn
    {
        public const int ClusterId = 1;

        private readonly Accounts _accounts;
        private readonly Func<string> _gameAddress;

        public AuthServer(int port, Accounts accounts, Func<string> gameAddress)
            : base(port)
        {
            _accounts = accounts;
            _gameAddress = gameAddress;
        }

        /// <summary>
        /// The address the client is given, "http://127.0.0.1:port/auth".
        /// </summary>
        public string Url
        {
            get { return "http://" + Address + "/auth"; }
        }

        protected override string Answer(Call call)
        {
            var next = TakeNextAnswer(call.Method);
            if (next != null)
            {
                return next;
            }

            switch (call.Method)
            {
                case "Authenticate":
                    return Authenticate(call.Body.FromJsonStr<AuthenticateCmd.Input>(false));
            }

            // The other methods are made with the account's credentials.
            long id;
            Account account = null;
            if (long.TryParse(call.Header("signin-userId"), out id))
            {
                account = _accounts.Find(id, call.Header("signin-authKey"));
            }
            if (account == null)
            {
                return Faults.Text(ErrorCode.Unknown, "Not authenticated", true);
            }

            switch (call.Method)
            {
                case "GetGameServers":
                    return new List<GetGameServersCmd.UserGameServerDto>
                    {
                        new GetGameServersCmd.UserGameServerDto
                        {
                            Id = ClusterId,
                            Name = "Stand-in",
                            SegmentUrl = _gameAddress(),
                            DefaultLocale = account.Locale
                        }
                    }.ToJsonStr(false);
                case "GetForumKey":
                    // An empty forum key answer: there is no forum.
                    return "{}";
                case "SetDeviceToken":
                    return "null";
            }
            return Faults.Text(ErrorCode.Unknown, "Unknown method " + call.Method);
        }

        private string Authenticate(AuthenticateCmd.Input input)
        {
            var signature = SignatureUtils.GenerateLoginSignature(input.GuestId + input.AppId + input.FbId + input.GcId + (input.DeviceToken ?? "") + input.FbCookie);
            if (input.Signature != signature)
            {
                return Faults.Text(ErrorCode.Unknown, "Invalid signature");
            }

            Account account;
            if (input.SocialId != null && !string.IsNullOrEmpty(input.AuthSecurityKey))
            {
                account = _accounts.Find(input.SocialId.Value, input.AuthSecurityKey);
            }
            else if (input.GuestSocialId != null && !string.IsNullOrEmpty(input.GuestAuthSecurityKey))
            {
                account = _accounts.Find(input.GuestSocialId.Value, input.GuestAuthSecurityKey);
            }
            else
            {
                account = _accounts.ForDevice(input.VendorId ?? input.GuestId ?? input.MacAddress);
            }
            if (account == null)
            {
                return Faults.Text(ErrorCode.Unknown, "Invalid credentials", true);
            }

            lock (account)
            {
                account.Locale = string.IsNullOrEmpty(input.Locale) ? "en" : input.Locale;
                account.GameAuthKey = Accounts.NewKey();
                account.GameAuthSeed = Accounts.NewKey();
                account.SessionId = null;
            }
            Log("{0}: authenticated", account.Id);

            var manifest = new Manifest
            {
                Bundles = new List<Bundle>(),
                RequiredBundles = new List<string>(),
                OptionalBundles = new List<string>()
            };
            return new AuthenticateCmd.Output
            {
                Id = account.Id,
                AuthSecurityKey = account.AuthSecurityKey,
                GameAuthKey = account.GameAuthKey,
                GameAuthSeed = account.GameAuthSeed,
                Segment = _gameAddress(),
                ServerId = ClusterId,
                DefaultLocale = account.Locale,
                FriendsSocialIds = new List<string>(),
                UseExposedRequestSign = true,
                BundleManifestV2 = new ManifestDto
                {
                    ManifestSerialized = manifest.ToJsonStr(false),
                    DeviceSpecificInfo = new ManifestDto.DeviceInfo { Suffix = string.Empty }
                }
            }.ToJsonStr(false);
        }
    }
}
