using Assets.ViewModel.Base.Common.Contextes.Core;

namespace Assets.ViewModel.Base.Common.Contextes
{
    public abstract class FormContext<TState> : FormContext, IFormContextWithState where TState : class, new()
    {
        private TState _state;

        object IFormContextWithState.RawState
        {
            get { return CurrentState; }
            // A non-null object of the wrong type throws InvalidCastException.
            set { CurrentState = (TState) value; }
        }

        public TState CurrentState
        {
            get { return _state; }
            // OnStateChanged runs on every assignment, including the same instance or null.
            set
            {
                _state = value;
                OnStateChanged();
            }
        }

        /// <summary>
        /// Creates a default state when none is set; this also triggers OnStateChanged.
        /// </summary>
        protected void CheckEmptyState()
        {
            if (CurrentState == null)
            {
                CurrentState = new TState();
            }
        }

        protected virtual void OnStateChanged()
        {
        }
    }

    public abstract class FormContext : RefreshableContext
    {
        public readonly BoolProperty CanGoBack           = new BoolProperty();
        public readonly BoolProperty CanClose            = new BoolProperty();
        public readonly StringProperty TitleText         = new StringProperty();
        public readonly BoolProperty CanShowHelperWizard = new BoolProperty();

        public virtual void OnCloseClick()
        {
            AppViewModel.Forms.Close();
        }

        public virtual void OnBackClick()
        {
            // When this reports that a popup was closed, the back press ends here and the previous
            // form is not opened.
            if(AppViewModel.CloseOpenedPopupOnBackClick())
                return;
            
            AppViewModel.Forms.OpenPrevious();
        }
    }
}
