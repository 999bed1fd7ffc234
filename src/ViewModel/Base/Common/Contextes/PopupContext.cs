using System;
using Assets.ViewModel.Base.Common.Contextes.Core;

namespace Assets.ViewModel.Base.Common.Contextes
{
    public abstract class PopupContext<TState> : PopupContext, IPopupContextWithState where TState : class
    {
        public readonly Property<TState> PopupState = new Property<TState>();

        protected TState CurrentState
        {
            get { return PopupState.Value; }
        }

        /// <summary>
        /// Override to return false when the popup must always have a state.
        /// </summary>
        protected virtual bool NullableState
        {
            get { return true; }
        }

        public void SetState(object state)
        {
            // The state is stored before the null check, so on a throw it already holds null and
            // Set() is not called.
            PopupState.Set((TState) state);
            if (CurrentState == null && !NullableState)
            {
                throw new InvalidOperationException(GetType() + ": State is null");
            }

            Set();
        }

        protected abstract void Set();
    }

    public abstract class PopupContextRefreshable<TState> : PopupContextRefreshable, IPopupContextWithState where TState : class
    {
        /// <summary>
        /// A plain field: changing it notifies no bindings, unlike PopupState above.
        /// </summary>
        protected TState CurrentState;

        protected virtual bool NullableState
        {
            get { return true; }
        }

        /// <summary>
        /// A non-null object of the wrong type throws InvalidCastException.
        /// </summary>
        public void SetState(object state)
        {
            SetState((TState)state);
        }

        public void SetState(TState state)
        {
            CurrentState = state;
            if (CurrentState == null && !NullableState)
            {
                throw new InvalidOperationException(GetType() + ": State is null");
            }

            Set();
        }

        protected abstract void Set();
    }

    public class PopupContext : SimpleContext, IPopupContext
    {
        private Action<bool> _closeAction;

        /// <summary>
        /// Explicit implementation, so only code holding IPopupContext can set the close action.
        /// </summary>
        void IPopupContext.SetCloseAction(Action<bool> action)
        {
            _closeAction = action;
        }

        public void Close(bool sync)
        {
            // Without a close action, Close does nothing.
            if (_closeAction != null)
                _closeAction(sync);
        }
    }

    public class PopupContextRefreshable : RefreshableContext, IPopupContext
    {
        private Action<bool> _closeAction;

        void IPopupContext.SetCloseAction(Action<bool> action)
        {
            _closeAction = action;
        }

        public void Close(bool sync)
        {
            if (_closeAction != null)
                _closeAction(sync);
        }
    }
}
