/*
 * Interprets the text of a response. Text starting with "e" is a fault, and the rest of it is JSON
 * for a FaultDto. Any other text is kept as Json, and OnJsonOk is called for a subclass to parse
 * it. InitJsonOnError instead wraps a transport exception in a FaultDto. Both failure paths call
 * OnJsonError.
 */
using System;
using System.Reflection;
using Assets.Model.Base.Common.Logging;
using Assets.Model.Base.Network.GameServer.Dto;
using Assets.Model.Base.Network.HttpServer;

namespace Assets.Model.Base.Network.PromoServer
{
    public class ExternalResponse : HttpResponse
    {
        protected static readonly ILog Log =
            LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public string Json { get; private set; }

        public FaultDto FaultDto { get; private set; }

        protected virtual void OnJsonOk()
        {
        }

        protected virtual void OnJsonError(ExternalRequest request)
        {
        }

        public bool InitJsonOnOk(ExternalRequest request)
        {
            var json = HttpDataText;

            if (json == null)
            {
                // Null text is not treated as a fault reply; it throws, and the exception
                // propagates to the caller.
                throw new System.Exception("Response JSON is null");
            }

            // The check is case-sensitive and looks only at the first character. For "e{...}",
            // Json becomes "{...}", FaultDto is parsed from it, and false is returned.
            if (json.StartsWith("e"))
            {
                Json = json.Substring(1);
                FaultDto = global::Json.JsonMain.FromJsonStr<FaultDto>(Json, false);
                OnJsonError(request);
                return false;
            }

            Json = json;
            OnJsonOk();
            return true;
        }

        public void InitJsonOnError(ExternalRequest request, System.Exception e)
        {
            FaultDto = new FaultDto(e);
            OnJsonError(request);
        }
    }
}
