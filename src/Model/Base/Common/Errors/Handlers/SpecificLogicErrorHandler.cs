/*
 * Builds the user messages for four server error codes: banned IP, banned user, another active
 * session and invalid client version. GetMessage passes one shared CmdErrorMessage to three
 * builders in turn. Each builder checks the code, fills the message and returns true, and the
 * short-circuit stops at the first one that matches. Ban details come from JSON in the fault's
 * Message, parsed into BanMessageDto. The session text is filled in from the fault's
 * MessageKeyParams. Whatever the source, every fault this handler takes suspends the model and
 * offers at most Support and Relogin.
 */
using System;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Network.GameServer.Dto;
using Assets.Model.Base.Network.GameServer.Utils;
using Assets.ViewModel.Base.Popups;
using Assets.Views.Base.Wizard2;
using Json;

namespace Assets.Model.Base.Common.Errors.Handlers
{
    public class SpecificLogicErrorHandler : ErrorHandler
    {
        public override bool CanProcess(FaultDto faultDto)
        {
            switch (faultDto.ErrorCode)
            {
                case ErrorCode.IpAddressIsBanned:
                case ErrorCode.UserIsBanned:
                case ErrorCode.AnotherUserSessionIsActive:
                case ErrorCode.InvalidClientVersion:
                    return true;
                default:
                    return false;
            }
        }

        public override CmdErrorMessage GetMessage(FaultDto faultDto, ErrorSource source)
        {
            var result = new CmdErrorMessage();
            result.ErrorMessageType = ErrorType.Specific;
            // The three codes sets are disjoint, so at most one builder matches. Null is returned
            // only when GetMessage is called for a code that CanProcess rejects.
            if (IsInvalidClientVersion(faultDto, result, source) ||
                IsBannedUser(faultDto, result, source) ||
                IsMoreThanOneClient(faultDto, result, source))
            {
                return result;
            }
            return null;
        }

        public override DialogResult GetButtons(FaultDto faultDto, ErrorSource source, bool forceRelogin)
        {
            if (WizardManager.HasActiveWizard())
            {
                return DialogResult.Relogin;
            }
            // Unlike ServerErrorHandler, neither source nor forceRelogin changes the buttons here.
            return DialogResult.Support | DialogResult.Relogin;
        }

        public override bool ShouldSuspendModel(FaultDto faultDto, ErrorSource source, bool forceRelogin)
        {
            // Suspends for every accepted fault, whatever the source or forceRelogin.
            return true;
        }

        private bool IsInvalidClientVersion(FaultDto faultDto, CmdErrorMessage result, ErrorSource source)
        {
            if (faultDto.ErrorCode == ErrorCode.InvalidClientVersion)
            {
                result.MainMessage = Localizer.Instance.Localize("forms-NewVersionForm-update_needed");
                // The technical text holds only the source tag, with no user info, and Caption is
                // left unset.
                result.ExceptionMessage = $"[{source}] ";
                return true;
            }
            return false;
        }

        private bool IsBannedUser(FaultDto faultDto, CmdErrorMessage result, ErrorSource source)
        {
            if (faultDto.ErrorCode != ErrorCode.UserIsBanned && faultDto.ErrorCode != ErrorCode.IpAddressIsBanned) return false;
            // The fault's Message text is read as BanMessageDto JSON, where key "r" is the reason
            // and "d" is the end time.
            var banMessage = JsonMain.FromJsonStr<BanMessageDto>(faultDto.Message, false);
            if (banMessage.IsPermanent)
            {
                // For a permanent ban no end time is shown, and only the account or IP wording
                // differs.
                result.MainMessage = faultDto.ErrorCode == ErrorCode.UserIsBanned ?
                    Localizer.Instance.Localize("model-logic-errorManager-accountBlocked") :
                    Localizer.Instance.Localize("model-logic-errorManager-ipBlocked");
            }
            else
            {
                var localized = faultDto.ErrorCode == ErrorCode.UserIsBanned ?
                    Localizer.Instance.Localize("model-logic-errorManager-accountBlockedTill") :
                    Localizer.Instance.Localize("model-logic-errorManager-ipBlockedTill");
                // The nullable DateTime is turned into text by string concatenation, so its format
                // follows the current culture.
                result.MainMessage = localized + " " + banMessage.BannedUntil;
            }
            if (!string.IsNullOrEmpty(banMessage.BanReason))
            {
                // The reason goes after a blank line, giving "<localized text> <end time>", an
                // empty line, then "<reason>". A null or empty reason adds nothing.
                result.MainMessage += Environment.NewLine + Environment.NewLine + banMessage.BanReason;
            }
            result.ExceptionMessage = $"[{source}] " + Environment.NewLine + GetUserInfo();
            // Caption is cleared explicitly, so the ban dialog shows no caption text.
            result.Caption = null;
            return true;
        }

        private bool IsMoreThanOneClient(FaultDto faultDto, CmdErrorMessage result, ErrorSource source)
        {
            if (faultDto.ErrorCode != ErrorCode.AnotherUserSessionIsActive)
                return false;
            result.MainMessage = Localizer.Instance.Localize("model-logic-errorManager-AnotherUserSessionIsActive");
            foreach (var messageKeyParam in faultDto.MessageKeyParams)
            {
                // Each Key is replaced literally wherever it occurs in the message by its Value,
                // in enumeration order. Keys that are absent from the localized text change
                // nothing.
                result.MainMessage = result.MainMessage.Replace(messageKeyParam.Key, messageKeyParam.Value);
            }
            result.ExceptionMessage = $"[{source}] " + Environment.NewLine + GetUserInfo();
            return true;
        }

        /// <summary>
        /// JSON shape with key "i" for the last client host and "d" for when its session opened.
        /// </summary>
        public class MultipleClientsDto
        {
            [JsonAttribute("i")]
            public string LastClientHostAddress;

            [JsonAttribute("d")]
            public DateTime SessionOpenedTime;
        }

        public class BanMessageDto
        {
            [JsonAttribute("r")]
            public string BanReason;

            [JsonAttribute("d")]
            public DateTime? BannedUntil;

            /// <summary>
            /// Treated as permanent when no end time is given or its year is 2100 or later. Such a
            /// message shows no date.
            /// </summary>
            public bool IsPermanent => !BannedUntil.HasValue || BannedUntil.Value.Year >= 2100;
        }
    }
}
