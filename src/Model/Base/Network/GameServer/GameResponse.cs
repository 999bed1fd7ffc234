using System;
using System.Net;
using Assets.Model.Base.Common.Logging;
using Assets.Model.Base.Network.GameServer.Dto;
using Assets.Model.Base.Network.GameServer.Utils;
using Assets.Model.Base.Network.GameServer.Utils.Signature;
using Assets.Model.Base.Network.HttpServer;
using Json;
using UnityEngine;

namespace Assets.Model.Base.Network.GameServer
{
    public class GameResponse<TDto> : GameResponse
    {
        public TDto Dto { get; private set; }

        public void InitFromCache(TDto dto)
        {
            Dto = dto;
        }

        protected override void OnJsonOk()
        {
            Dto = ParseJson<TDto>();
        }

        protected T ParseJson<T>() where T : TDto
        {
            try
            {
                var result = JsonMain.FromJsonStr<T>(Json);
                Dto = result;
                return result;
            }
            catch (Exception e)
            {
                string failedToParseJsonError = null;
                if (Json != null)
                    failedToParseJsonError = Json.Length < 64 ? Json : Json.Substring(0, 64) + "...";

                var failedToParseJsonErrorLog = string.Format("Failed to parse Response JSON to {0}: {1}", typeof (T).FullName, failedToParseJsonError);
                Log.Warn(failedToParseJsonErrorLog, e);

                var exMessage = string.Format("Failed to parse Response JSON to {0}", typeof (T).FullName);
                throw new Exception(exMessage, e);
            }
        }
    }

    public class GameResponse : HttpResponse
    {
        private const string TokenKey = "user-agreement-token";
        protected static readonly ILog Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public GameResponse()
        {
        }

        public string Json { get; private set; }
        public FaultDto FaultDto { get; private set; }

        protected virtual void OnJsonOk()
        {
        }

        protected virtual void OnJsonError(GameRequest request)
        {
        }


        // return false on server fault
        public bool InitJsonOnOk(GameRequest request)
        {
            if (HttpDataText == null)
            {
                throw new Exception("Response JSON is null");
            }

            string responseText = HttpDataText;
            if (responseText.StartsWith("e"))
            {
                Json = responseText.Substring(1);
                FaultDto = JsonMain.FromJsonStr<FaultDto>(Json);
                OnJsonError(request);
                return false;
            }

            if (!request.SignatureVerificationOnResponseDisabled)
            {
                int signSeparatorIndex = responseText.LastIndexOf("!", StringComparison.Ordinal);
                int jsonSeparatorIndex = responseText.LastIndexOf("}", StringComparison.Ordinal);

                string sign, json;
                if (signSeparatorIndex > jsonSeparatorIndex)
                {
                    sign = responseText.Substring(signSeparatorIndex + 1);
                    json = responseText.Substring(0, signSeparatorIndex);
                }
                else
                {
                    sign = String.Empty;
                    json = responseText;
                }

                if (String.IsNullOrEmpty(sign) || !SignatureUtils.ValidateResponseSignature(json, request.SignatureSeed, sign))
                {
                    throw new Exception("Invalid response signature");
                }

                responseText = json;
            }

            Json = responseText;
            OnJsonOk();

            return true;
        }

        public void InitJsonOnError(GameRequest request, Exception e)
        {
            FaultDto = new FaultDto(e);
            OnJsonError(request);
        }

        protected override void ProcessHeaders(WebHeaderCollection headers)
        {
            // reset token if it is not persistent per session
            if (headers != null)
            {
                string token = headers[TokenKey];

                if (string.IsNullOrEmpty(token))
                    AppModel.MainThread.DispatchOrEnqueue("GameResponse.ProcessHeaders", AppModel.Settings.TryDeleteUserAgreementToken);
            }
        }
    }
}
