using System;
using System.Text;
using Assets.Model.Base.Common.Logging;
using Assets.Model.Base.Common.Settings;
using Assets.Model.Base.Gameplay.Login;
using Assets.Model.Base.Network.GameServer.Dto;
using Assets.Model.Base.Network.GameServer.Utils;
using Assets.Model.Base.Network.GameServer.Utils.Signature;
using Assets.Model.Base.Network.HttpServer;
using Json;
using UnityEngine;

namespace Assets.Model.Base.Network.GameServer
{
    public class GameRequest<TDto> : GameRequest
    {
        public GameRequest(string method, TDto dto)
            : base(method)
        {
            Dto = dto;
            Json = JsonMain.ToJsonStr(dto);
        }

        // posts without request data
        protected GameRequest(string method)
            : base(method)
        {
        }

        public TDto Dto { get; protected set; }
    }

    public class GameRequest : HttpRequest
    {
        private const string TokenKey = "user-agreement-token";
        private bool _built;

        public GameRequest(string method)
        {
            Url = AppModel.Settings.GameServer.Segments.CurrentUrl;
            HttpMethod = "POST";
            Tag = method;
            ServerMethod = method;
        }

        public string ServerMethod { get; protected set; }

        public string Json { get; protected set; }

        public bool SignatureVerificationOnResponseDisabled { get; private set; }

        public string SignatureSeed { get; private set; }

        public GameRequest SetAddress(string address)
        {
            Url = ServerSegmentSettings.AddressToUrl(address);
            return this;
        }

        public GameRequest SetSegment(int segmentId)
        {
                Url = AppModel.Settings.GameServer.Segments[segmentId];
            return this;
        }

        /// <summary>
        /// Sends the data in the query string of a GET instead of the body of a POST.
        /// </summary>
        public GameRequest UseHttpGet()
        {
            HttpMethod = "GET";
            return this;
        }

        public GameRequest IgnoreResponseSignature()
        {
            SignatureVerificationOnResponseDisabled = true;
            return this;
        }

        protected virtual void OnSending()
        {
        }

        protected sealed override void OnPreBuildWebRequest()
        {
            AppModel.Debug.CommandProcess();

            if (_built)
                return;

            OnSending();

            if (HttpMethod == "POST")
                InitPost();
            else
                InitGet();
            _built = true;
        }

        private void InitPost()
        {
            var gameServerSettings = AppModel.Settings.GameServer;
            var uaToken = AppModel.Settings.UserAgreementToken;
            var credentials = gameServerSettings.Credentials;

            // ** request headers **

            bool checkToken = CheckToken(uaToken, credentials.UserSocialId);
            if (checkToken)
                HttpHeaders.Add(TokenKey, uaToken.Token);

            UserAgent = @"libcurl/7.26.0 OpenSSL/1.0.1h zlib/1.2.5";
            Accept = @"*/*";
            ContentType = @"application/json";

            HttpHeaders.Add("Accept-Encoding", @"gzip,deflate");
            HttpHeaders.Add("client-ver", credentials.ClientVersion);
            HttpHeaders.Add("server-method", ServerMethod);
            HttpHeaders.Add("locale-name", credentials.Locale);

            // custom stuff
            var seedBuilder = new StringBuilder(ServerMethod);

            if (!string.IsNullOrEmpty(credentials.SessionId))
                HttpHeaders.Add("signin-session", credentials.SessionId);

            if (!string.IsNullOrEmpty(credentials.UserSocialId))
            {
                HttpHeaders.Add("signin-userId", credentials.UserSocialId);
                seedBuilder.Append(credentials.UserSocialId);
            }

            if (!string.IsNullOrEmpty(credentials.AuthKey))
            {
                HttpHeaders.Add("signin-authKey", credentials.AuthKey);
                seedBuilder.Append(credentials.AuthKey);
            }

            if (!string.IsNullOrEmpty(credentials.AuthSeed))
                HttpHeaders.Add("signin-authSeed", credentials.AuthSeed);

            HttpHeaders.Add("platform-id", ((int) AppModel.Settings.Device.DeviceType.ToPlatformId()).ToString());

            // ** final request data **

            SignatureSeed = seedBuilder.ToString();
            HttpHeaders.Add("sign-code", SignatureUtils.GenerateRequestSignature(Json, SignatureSeed));

            SetHttpBody(Json);
        }

        private void InitGet()
        {
            var gameServerSettings = AppModel.Settings.GameServer;
            var credentials = gameServerSettings.Credentials;

            // ** request headers **

            var urlBuilder = new StringBuilder()
                                 .Append("ver=").Append(credentials.ClientVersion)
                                 .Append("&method=").Append(ServerMethod)
                                 .Append("&locale=").Append(credentials.Locale);

            var uaToken = AppModel.Settings.UserAgreementToken;
            bool checkToken = CheckToken(uaToken, credentials.UserSocialId);
            if (checkToken)
                urlBuilder.Append(string.Format("&{0}=", TokenKey)).Append(uaToken.Token);

            // custom stuff
            var seedBuilder = new StringBuilder(ServerMethod);

            if (!string.IsNullOrEmpty(credentials.UserSocialId))
            {
                urlBuilder.Append("&uid=").Append(credentials.UserSocialId);
                seedBuilder.Append(credentials.UserSocialId);
            }

            if (!string.IsNullOrEmpty(credentials.AuthKey))
            {
                urlBuilder.Append("&auth=").Append(credentials.AuthKey);
                seedBuilder.Append(credentials.AuthKey);
            }

            if (!string.IsNullOrEmpty(credentials.AuthSeed))
                urlBuilder.Append("&seed=").Append(credentials.AuthSeed);

            // ** final request data **

            SignatureSeed = seedBuilder.ToString();
            urlBuilder.Append("&sign=").Append(SignatureUtils.GenerateRequestSignature(Json, SignatureSeed));

            if(!string.IsNullOrEmpty(Json))
                urlBuilder.Append("&data=").Append(Uri.EscapeDataString(Json));

            Url = Url + "?" + urlBuilder;
        }

        private bool CheckToken(UserAgreementToken token, string userId)
        {
            return token != null
                && token.UserId == userId
                && token.ClusterId == AppModel.Settings.AuthServer.Credentials.ClusterId;
        }
    }
}
