/*
 * UI layer identifiers numbered from 0 (Ground) to 9 (WaitingView) in declaration order.
 */
namespace Assets.ViewModel.Base.Common.Navigation {
    public enum LayerId {
        Ground,
        Navigation,
        Forms,
        OverlayForms,
        Popups,
        Wizard,
        Alerts,
        ErrorAlerts,
        Notification,
        WaitingView
    }
}
