/*
 * Treats a web request fault as a connection error when its WebException either wraps a
 * SocketException or has a network-level status. It answers with a localized network-error
 * message, a relogin dialog, a native popup and a model suspension. Notification and transition
 * fall back to the base defaults of false and null.
 */
using System.Net;
using System.Net.Sockets;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Network.GameServer.Dto;
using Assets.Model.Base.Network.GameServer.Utils;
using Assets.ViewModel.Base.Popups;

namespace Assets.Model.Base.Common.Errors.Handlers
{
    public class ConnectionErrorHandler : ErrorHandler
    {
        public override bool CanProcess(FaultDto faultDto)
        {
            int socketErrorCode;
            // Either test alone is enough: a WebException wrapping a SocketException is accepted
            // whatever its Status.
            if (IsSocketError(faultDto, out socketErrorCode) || IsConnectFailure(faultDto))
            {
                return true;
            }

            return false;
        }

        public override CmdErrorMessage GetMessage(FaultDto faultDto, ErrorSource source)
        {
            int socketErrorCode;
            // Called only to get the code; for a non-socket connection failure the code stays 0,
            // giving " Code: 0".
            IsSocketError(faultDto, out socketErrorCode);

            // For source X, fault code 5 and innermost message "timed out", ExceptionMessage reads
            // "[X] LogicCode:5timed out Code: 0", followed by a newline and the timestamped user
            // info.
            return new CmdErrorMessage
                       {
                           MainMessage = Localizer.Instance.Localize("model-logic-errorManager-networkError"),
                           ExceptionMessage = 
                               string.Format("[{0}] ", source) + GetExceptionMessage(faultDto) + 
                               string.Format(" Code: {0}", socketErrorCode) + System.Environment.NewLine + GetUserInfo(),
                           ErrorMessageType = ErrorType.Connection
                       };
        }

        public override DialogResult GetButtons(FaultDto faultDto, ErrorSource source, bool forceRelogin)
        {
            // forceRelogin is ignored; connection faults always offer relogin.
            return DialogResult.Relogin;
        }

        public override bool ShouldSuspendModel(FaultDto faultDto, ErrorSource source, bool forceRelogin)
        {
            return true;
        }

        public override bool NeedNativePopup(FaultDto faultDto, ErrorSource source)
        {
            return true;
        }

        private static bool IsConnectFailure(FaultDto faultDto)
        {
            var webException = faultDto.Exception as WebException;

            if (webException == null)
            {
                return false;
            }

            switch (webException.Status)
            {
                case WebExceptionStatus.Timeout:
                case WebExceptionStatus.NameResolutionFailure:
                case WebExceptionStatus.ConnectFailure:
                case WebExceptionStatus.SendFailure:
                case WebExceptionStatus.ReceiveFailure:
                // A cancelled request or a closed connection also counts as a connection failure,
                // not only timeouts and unreachable hosts.
                case WebExceptionStatus.RequestCanceled:
                case WebExceptionStatus.ConnectionClosed:
                    return true;

                default:
                    return false;
            }
        }

        private static bool IsSocketError(FaultDto faultDto, out int code)
        {
            // Assigned before any early return, since an out parameter must be set on every path.
            code = 0;

            var webException = faultDto.Exception as WebException;

            if (webException == null)
            {
                return false;
            }

            if (webException.InnerException == null)
            {
                return false;
            }
            
            var socketException = webException.InnerException as SocketException;

            if (socketException == null)
            {
                return false;
            }

            code = socketException.ErrorCode;
            return true;
        }
    }
}
