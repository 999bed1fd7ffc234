/*
 * Holds dialog constants and maps an error type to a localized popup header, giving an empty
 * header for every type except Connection.
 */
using Assets.Model.Base.Common.Localization;
using Assets.ViewModel.Base.Popups;

namespace Assets.ViewModel.Base.Common.Misc
{
    public class DialogHelper
    {
        public static readonly DialogResult[] ButtonsWithTimer = new[] { DialogResult.Relogin };

        public static string GetErrorPopupHeader(ErrorType errorType)
        {
            switch (errorType)
            {
                case ErrorType.Connection:
                    return Localizer.Instance.Localize("popup-error-header-connectionError");

                default:
                    return string.Empty;
            }
        }
    }
}
