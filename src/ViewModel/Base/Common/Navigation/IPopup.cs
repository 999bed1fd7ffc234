using System;

namespace Assets.ViewModel.Base.Common.Navigation {
    /// <summary>
    /// The base interface that defines popup behavior.
    /// </summary>
    public interface IPopup : IPopupState {
        /// <summary>
        /// Call this method to open popup.
        /// </summary>
        /// <param name="state">The popup state value (can be null).</param>
        /// <param name="closeCallback">Callback will be called after the popup closing.</param>
        void Open(object state, Action<PopupType, bool> closeCallback);

        /// <summary>
        /// Call this method to close popup.
        /// </summary>
        void Close();

        /// <summary>
        /// Call this method, to close popup only in cancellable situations. What is a cancellable situation you know too: the closeButton must exist.
        /// </summary>
        void TryCancel();
    }
}
