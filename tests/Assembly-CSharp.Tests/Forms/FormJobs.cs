using System;
using Assembly_CSharp.Tests.Session;
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Common;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Common.Navigation;
using Assets.Views.Base.Common;

namespace Assembly_CSharp.Tests.Forms
{
    /// <summary>
    /// Opens forms and popups in the signed-in program as their callers do, and closes what a
    /// test left open.
    /// </summary>
    [Xunit.Collection("Shared model state")]
    public abstract class FormJobs : IDisposable
    {
        /// <summary>
        /// The form opens through AppViewModel.Forms on the next frame; its context once it is
        /// open and has had a frame to refresh.
        /// </summary>
        protected static TContext OpenForm<TContext>(FormType type, object state = null) where TContext : IContext, new()
        {
            IFormState form = null;
            SignedInSession.Run(() => AppViewModel.Forms.Open(type, state));
            SignedInSession.StepUntil(() => (form = AppViewModel.Forms.CurrentForm) != null && form.Type == type && form.VisualCondition == FormVisualCondition.Opened, type + " to open");
            SignedInSession.StepFrames(1);
            return ((BaseView<TContext>)form).Context;
        }

        protected static TContext OpenPopup<TContext>(PopupManager popups, PopupType type, object state = null) where TContext : IContext, new()
        {
            IPopupState popup = null;
            Action<IPopupState> onChanged = p =>
            {
                if (p.Type == type && p.IsOpened)
                {
                    popup = p;
                }
            };
            SignedInSession.Run(() =>
            {
                popups.PopupChanged += onChanged;
                popups.Open(type, state);
            });
            try
            {
                SignedInSession.StepUntil(() => popup != null, type + " to open");
            }
            finally
            {
                SignedInSession.Run(() => popups.PopupChanged -= onChanged);
            }
            SignedInSession.StepFrames(1);
            return ((BaseView<TContext>)popup).Context;
        }

        public void Dispose()
        {
            SignedInSession.Run(() =>
            {
                foreach (var popups in AppViewModel.PopupManagers)
                {
                    popups.CloseAllPopups();
                }
            });
            SignedInSession.StepUntil(() =>
            {
                AppViewModel.Forms.CloseSync();
                return AppViewModel.Forms.FormsCount == 0;
            }, "the forms to close");
        }
    }
}
