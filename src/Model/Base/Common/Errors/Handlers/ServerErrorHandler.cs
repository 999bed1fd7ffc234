/*
 * Decides how the client reacts to server-side HTTP failures, meaning faults whose exception is a
 * WebException carrying an HTTP 500, 404 or 503 response. CanProcess picks out exactly those
 * faults. GetMessage builds a localized message whose technical text joins the source tag, the
 * exception text and the user info. GetButtons, NeedNativePopup and ShouldSuspendModel then set
 * the buttons and flags from wizard state, forceRelogin and the error source.
 */
using System;
using System.Net;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Network.GameServer.Dto;
using Assets.Model.Base.Network.GameServer.Utils;
using Assets.ViewModel.Base.Popups;
using Assets.Views.Base.Wizard2;

namespace Assets.Model.Base.Common.Errors.Handlers
{
    public class ServerErrorHandler : ErrorHandler
    {
        public override bool CanProcess(FaultDto faultDto)
        {
            // Any other status code, and any fault without an HTTP response, is left for another
            // handler.
            return IsHttpError(faultDto, HttpStatusCode.InternalServerError) ||
                   IsHttpError(faultDto, HttpStatusCode.NotFound) ||
                   IsHttpError(faultDto, HttpStatusCode.ServiceUnavailable);
        }

        public override CmdErrorMessage GetMessage(FaultDto faultDto, ErrorSource source)
        {
            return new CmdErrorMessage
            {
                MainMessage = Localizer.Instance.Localize("model-logic-errorManager-httpError"),
                Caption = Localizer.Instance.Localize("model-logic-errorManager-httpError-caption"),
                ExceptionMessage = $"[{source}] " + GetExceptionMessage(faultDto) + Environment.NewLine + GetUserInfo(),
                ErrorMessageType = ErrorType.Server
            };
        }

        public override DialogResult GetButtons(FaultDto faultDto, ErrorSource source, bool forceRelogin)
        {
            // An active wizard wins over every other input, so only Relogin is offered even when
            // forceRelogin is set.
            if (WizardManager.HasActiveWizard())
            {
                return DialogResult.Relogin;
            }
            if (forceRelogin)
            {
                return DialogResult.Support | DialogResult.Relogin;
            }

            // Auth and SignIn failures get Support in place of Continue.
            if (source == ErrorSource.Auth || source == ErrorSource.SignIn)
                return DialogResult.Support | DialogResult.Relogin;

            if (source == ErrorSource.AutoRefresh)
                return DialogResult.Relogin;

            // Example: source InitGame, no wizard and forceRelogin false ends here with Continue
            // and Relogin, while ShouldSuspendModel still returns true for InitGame.
            return DialogResult.Continue | DialogResult.Relogin;
        }

        public override bool NeedNativePopup(FaultDto faultDto, ErrorSource source)
        {
            // Only 503 asks for a native popup; 500 and 404 use the normal dialog.
            return IsHttpError(faultDto, HttpStatusCode.ServiceUnavailable);
        }

        public override bool ShouldSuspendModel(FaultDto faultDto, ErrorSource source, bool forceRelogin)
        {
            return forceRelogin || source == ErrorSource.InitGame || source == ErrorSource.SignIn ||
                   source == ErrorSource.AutoRefresh;
        }

        /// <summary>
        /// Returns false rather than throwing when the fault's exception is not a WebException or
        /// carries no HttpWebResponse, as happens when no response arrived at all.
        /// </summary>
        public bool IsHttpError(FaultDto faultDto, HttpStatusCode code)
        {
            var webException = faultDto.Exception as WebException;
            if (webException == null) return false;

            var response = webException.Response as HttpWebResponse;

            if (response == null) return false;

            return response.StatusCode == code;
        }
    }
}
