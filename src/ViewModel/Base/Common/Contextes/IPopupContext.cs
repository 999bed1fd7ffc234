using System;

namespace Assets.ViewModel.Base.Common.Contextes {
    /// <summary>
    /// Interface that defines contexts of popups.
    /// </summary>
    public interface IPopupContext {
        /// <summary>
        /// Assigns the popup closure action.
        /// Not meant to be called by client code.
        /// </summary>
        /// <param name="action">The closure action.</param>
        void SetCloseAction(Action<bool> action);
    }
}
