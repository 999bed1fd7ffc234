/*
 * Catch-all handler: CanProcess accepts every fault. The message prefers the server-supplied
 * ClientMessage and ClientMessageCaption when they are non-empty, and falls back to a localized
 * generic text. Buttons and model suspension depend on the fault's ShouldRelogin flag,
 * forceRelogin and the error source.
 */
using System;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Network.GameServer.Dto;
using Assets.Model.Base.Network.GameServer.Utils;
using Assets.ViewModel.Base.Popups;

namespace Assets.Model.Base.Common.Errors.Handlers
{
    public class UnknownErrorHandler : ErrorHandler
    {
        public override bool CanProcess(FaultDto faultDto)
        {
            return true;
        }

        public override CmdErrorMessage GetMessage(FaultDto faultDto, ErrorSource source)
        {
            var result = new CmdErrorMessage();
            // When the fault has no caption, Caption stays null.
            if (!string.IsNullOrEmpty(faultDto.ClientMessageCaption))
            {
                result.Caption = faultDto.ClientMessageCaption;
            }
            if (!string.IsNullOrEmpty(faultDto.ClientMessage))
            {
                result.MainMessage = faultDto.ClientMessage;
            }
            else
            {
                result.MainMessage = Localizer.Instance.Localize("model-logic-errorManager-unknown");
            }
            result.ErrorMessageType = ErrorType.Unknown;

            result.ExceptionMessage = $"[{source}] " + GetExceptionMessage(faultDto) + Environment.NewLine + GetUserInfo();
            return result;
        }

        public override DialogResult GetButtons(FaultDto faultDto, ErrorSource source, bool forceRelogin)
        {
            // Retry is offered only when neither relogin is needed nor the source is InitGame or
            // SignIn.
            return faultDto.ShouldRelogin || forceRelogin || source == ErrorSource.InitGame || source == ErrorSource.SignIn ? (DialogResult.Continue | DialogResult.Relogin) : (DialogResult.Continue | DialogResult.Relogin | DialogResult.Retry);
        }

        public override bool ShouldSuspendModel(FaultDto faultDto, ErrorSource source, bool forceRelogin)
        {
            // Suspends in the same cases that remove Retry in GetButtons, and also for
            // AutoRefresh. An AutoRefresh fault without relogin therefore both suspends and still
            // offers Retry.
            return (faultDto != null && faultDto.ShouldRelogin) ||
                   (forceRelogin || source == ErrorSource.InitGame || source == ErrorSource.SignIn) ||
                   source == ErrorSource.AutoRefresh;
        }
    }
}
