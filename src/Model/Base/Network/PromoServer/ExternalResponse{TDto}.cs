/*
 * Typed layer over ExternalResponse. On a successful reply, OnJsonOk parses Json into TDto and
 * stores it in Dto. InitFromCache sets Dto directly without any JSON.
 */
using System;

namespace Assets.Model.Base.Network.PromoServer
{
    public class ExternalResponse<TDto> : ExternalResponse
    {
        public ExternalResponse()
        {
        }

        public TDto Dto { get; private set; }

        public void InitFromCache(TDto dto)
        {
            Dto = dto;
        }

        protected override void OnJsonOk()
        {
            Dto = ParseJson<TDto>();
        }

        /// <summary>
        /// T is constrained to TDto, so a subclass can parse into a derived type and still have it
        /// stored in Dto.
        /// </summary>
        protected T ParseJson<T>()
            where T : TDto
        {
            try
            {
                var dto = global::Json.JsonMain.FromJsonStr<T>(Json, false);
                Dto = dto;
                return dto;
            }
            catch (Exception e)
            {
                string jsonToLog = null;
                if (Json != null)
                {
                    // Logs at most 64 characters. A 63-character Json is logged whole; 64 or more
                    // characters log the first 64 followed by "...".
                    jsonToLog = Json.Length < 64
                        ? Json
                        : string.Concat(Json.Substring(0, 64), "...");
                }

                var error = string.Format("Failed to parse Response JSON to {0}: {1}",
                    typeof(T).FullName, jsonToLog);

                Log.Warn(error, e);

                // The rethrown message leaves out the JSON text. The exception propagates out of
                // InitJsonOnOk.
                var fault = string.Format("Failed to parse Response JSON to {0}",
                    typeof(T).FullName);
                throw new Exception(fault, e);
            }
        }
    }
}
