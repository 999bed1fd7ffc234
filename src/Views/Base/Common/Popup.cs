using System;
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Common.Navigation;

namespace Assets.Views.Base.Common
{
    /// <summary>
    /// Base of popup views. Opening hands the state to the context and shows the popup; the context
    /// closes it through the popup manager's callback. The context is enabled only while the popup
    /// is open.
    /// </summary>
    public abstract class Popup<TContext> : BaseView<TContext>, IPopup
        where TContext : IContext, new()
    {
        private Action<PopupType, bool> _closeCallback;

        public abstract PopupType Type { get; }

        public virtual bool IsModal
        {
            get { return false; }
        }

        public bool IsOpened { get; private set; }

        public void Open(object state, Action<PopupType, bool> closeCallback)
        {
            _closeCallback = closeCallback;

            var popupContext = Context as IPopupContext;
            if (popupContext != null)
            {
                popupContext.SetCloseAction(RequestClose);
            }

            // The state is set before the context is enabled, so the context sees it on enable.
            var contextWithState = Context as IPopupContextWithState;
            if (contextWithState != null)
            {
                contextWithState.SetState(state);
            }

            IsOpened = true;
            if (gameObject.activeSelf) EnableContext();
            else gameObject.SetActive(true);
            OnOpened();
        }

        public void Close()
        {
            if (!IsOpened) return;

            IsOpened = false;
            DisableContext();
            gameObject.SetActive(false);
            OnClosed();
        }

        /// <summary>
        /// Cancelling an open popup closes it, unless the popup handles the cancel itself.
        /// </summary>
        public void TryCancel()
        {
            if (IsOpened) OnTryCancel();
        }

        protected virtual void OnTryCancel()
        {
            RequestClose(true);
        }

        protected virtual void OnOpened() { }

        protected virtual void OnClosed() { }

        /// <summary>
        /// A popup that is not open keeps its context disabled, even while its object is active.
        /// </summary>
        protected override void EnableContext()
        {
            if (IsOpened) base.EnableContext();
        }

        private void RequestClose(bool sync)
        {
            if (_closeCallback != null) _closeCallback(Type, sync);
        }
    }
}
