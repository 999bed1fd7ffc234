/*
 * Error payload for both servers. It is parsed from a server fault body, or built from a
 * client-side exception, in which case the exception and its message are kept. ErrorCode maps the
 * raw numeric code onto the ErrorCode enum and falls back to the enum default for unknown values.
 */
using Assets.Model.Base.Common.Errors;
using System.Collections.Generic;
using Assets.Model.Base.Network.GameServer.Utils;
using Json;

namespace Assets.Model.Base.Network.GameServer.Dto {

    public class FaultDto {

        [JsonAttribute("c")] public int    Code;
        [JsonAttribute("m")] public string Message;

        /// <summary>
        /// The key includes a leading dot, so it is distinct from the plain "c" used by Code.
        /// </summary>
        [JsonAttribute(".c")] public string ClientMessageCaption;
        [JsonAttribute("t")] public string ClientMessage;
        [JsonAttribute("r")] public bool   ShouldRelogin;

        [JsonAttribute("p")] public Dictionary<string, string> MessageKeyParams;

        /// <summary>
        /// Not serialized; it is set only by the exception constructor.
        /// </summary>
        [JsonSkip]
        public System.Exception Exception;

        public FaultDto() {}

        public FaultDto(System.Exception e)
        {
            // Only a ClientLogicException supplies a code and key params; any other exception
            // leaves Code at 0.
            var clientException = e as ClientLogicException;

            if (clientException != null) {
                Code             = (int)clientException.Code;
                MessageKeyParams = clientException.MessageKeyParams;
            }

            Exception = e;
            Message   = e.Message;
        }

        public ErrorCode ErrorCode
        {
            get {
                // Example: a server code that is not defined in ErrorCode yields
                // default(ErrorCode) instead of an out-of-range cast.
                return (System.Enum.IsDefined(typeof(ErrorCode), Code)) 
                    ? (ErrorCode)Code 
                    : default(ErrorCode);
            }
        }

        public override string ToString()
        {
            // Exception type and stack trace are appended only for faults built from an exception.
            return (Exception == null)
                ? string.Format("Code {0}: {1}", Code, Message)
                : string.Format("Code {0}: {1}\n{2}\n{3}", Code, Message, Exception.GetType().FullName, Exception.StackTrace)
                ;
        }
    }
}
