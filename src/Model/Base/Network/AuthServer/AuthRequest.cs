/*
 * Request and response wrappers for the auth server. A request is a POST to the configured
 * AuthUrl, tagged with its server method name. Its JSON body is serialized at construction, and
 * headers for client version, method and optional sign-in credentials are added just before the
 * web request is built. A response body starting with "e" is a fault: the rest is parsed into
 * FaultDto. Any other body is kept as Json, and the typed subclass deserializes it into Dto.
 * Transport exceptions become a FaultDto built from the exception.
 */
using System;
using System.Globalization;
using System.Text;
using Assets.Model.Base.Common.Logging;
using Assets.Model.Base.Common.Settings;
using Assets.Model.Base.Gameplay.Login;
using Assets.Model.Base.Network.GameServer.Dto;
using Assets.Model.Base.Network.GameServer.Utils;
using Assets.Model.Base.Network.HttpServer;
using Assets.ViewModel.Base;
using Json;

namespace Assets.Model.Base.Network.AuthServer
{
    //----------------------------------------------------------------------------

    public class AuthRequest<TDto> : AuthRequest
    {
        public AuthRequest(string method, TDto dto)
            : base(method) {
            Dto = dto;
            // The body is serialized once here, so later changes to the Dto object are not sent.
            Json = dto.ToJsonStr();
        }

        public TDto Dto {
            get;
            protected set;
        }
    }

    //----------------------------------------------------------------------------

    public class AuthRequest : HttpRequest
    {
        public AuthRequest(string method) {
            // The URL is read at construction, so an AuthUrl change affects only requests created
            // afterwards.
            Url          = AppModel.Settings.AuthServer.AuthUrl;
            HttpMethod   = "POST";
            Tag          = method;
            ServerMethod = method;
        }

        public string ServerMethod {
            get;
            protected set;
        }

        public string Json
        {
            get;
            protected set;
        }

        //----------------------------------------------------------------------------

        sealed protected override void OnPreBuildWebRequest() {
            // Sealed so every auth request builds its headers and body the same way, right before
            // the web request is created.
            InitPost();
        }

        //----------------------------------------------------------------------------

        private void InitPost() {
            GameServerSettings      gameServer              = AppModel.Settings.GameServer;
            GameServerCredentials   gameServerCredentials   = gameServer.Credentials;

            AuthServerSettings      authServerSettings      = AppModel.Settings.AuthServer;
            AuthServerUserCredentials   authCredentials     = authServerSettings.Credentials;

            UserAgent = "libcurl/7.26.0 OpenSSL/1.0.1h zlib/1.2.5";
            Accept    = "*/*";
            ContentType = "application/json";
            HttpHeaders.Add("Accept-Encoding", "gzip,deflate");

            HttpHeaders.Add("client-ver",    gameServerCredentials.ClientVersion);
            HttpHeaders.Add("server-method", ServerMethod);

            // The user id header is sent only when a social id exists, formatted with the
            // invariant culture so the digits are not localized.
            if (authCredentials != null && authCredentials.SocialId != null) {
                HttpHeaders.Add("signin-userId", authCredentials.SocialId.Value.ToString(CultureInfo.InvariantCulture));
            }

            // The key header is skipped when the key is null or empty.
            if (authCredentials != null && string.IsNullOrEmpty(authCredentials.AuthSecurityKey) == false) {
                HttpHeaders.Add("signin-authKey", authCredentials.AuthSecurityKey);
            }

            SetHttpBody(Json);
        }
    }

    //----------------------------------------------------------------------------

    public class AuthResponse<TDto> : AuthResponse
    {
        public AuthResponse() {
        }

        public TDto Dto {
            get;
            private set;
        }

        protected override void OnJsonOk() {
            // Json here already excludes any error prefix, because only the OK branch of
            // InitJsonOnOk calls this.
            Dto = Json.FromJsonStr<TDto>();
        }
    }

    //----------------------------------------------------------------------------

    public class AuthResponse : HttpResponse
    {
        public AuthResponse() {
        }

        public string Json
        {
            get;
            private set;
        }

        public FaultDto FaultDto
        {
            get;
            private set;
        }

        //----------------------------------------------------------------------------

        protected virtual void OnJsonOk() {

        }

        protected virtual void OnJsonError() {
            
        }

        //----------------------------------------------------------------------------

        public bool InitJsonOnOk() {
            string data = HttpDataText;

            if (data == null) {
                // A null body throws instead of returning false, and OnHttpOk does not catch it.
                throw new Exception("Response JSON is null");
            }

            // Example: the body e{"c":5} stores {"c":5} as Json, parses it into FaultDto and
            // returns false; a body of {"o":1} is stored whole and parsed by OnJsonOk.
            if (data.StartsWith("e")) { // error
                Json = data.Substring(1);
                FaultDto = Json.FromJsonStr<FaultDto>();

                return false;
            }
            else { // ok
                Json = data;

                OnJsonOk();
            }
                 
            return true; // ok
        }

        public void InitJsonOnError(Exception e) {
            // Json stays unset on this path; only FaultDto is filled.
            FaultDto = new FaultDto(e);

            OnJsonError();
        }
    }

    //----------------------------------------------------------------------------
}
