using System;
using System.Linq;
using Assembly_CSharp.Tests.Session;
using Assets.Model.Base;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Common.SceneObjects;
using Assets.Model.Base.Gameplay.Static;
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Common;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Common.Navigation;
using Assets.Views.Base.Common;
using Xunit.Sdk;
using Xunit;

namespace Assembly_CSharp.Tests.Forms
{
    /// <summary>
    /// Opens forms and popups in the signed-in program as their callers do, and closes what a
    /// test left open. An exception that the program caught and reported (its refreshes report
    /// them to Crashlytics and go on), or that the engine logged, while a test ran fails the test.
    /// </summary>
    [Xunit.Collection("Shared model state")]
    public abstract class FormJobs : IDisposable, IClassFixture<FreshStart>
    {
        private long? _mark;

        /// <summary>
        /// The form opens through AppViewModel.Forms on the next frame; its context once it is
        /// open and has refreshed.
        /// </summary>
        protected TContext OpenForm<TContext>(FormType type, object state = null) where TContext : IContext, new()
        {
            return OpenFormBy<TContext>(type, () => AppViewModel.Forms.Open(type, state));
        }

        /// <summary>
        /// The form of that type that the program's own opener (run on the main thread) opens.
        /// </summary>
        protected TContext OpenFormBy<TContext>(FormType type, Action open) where TContext : IContext, new()
        {
            IFormState form = null;
            var mark = Mark();
            SignedInSession.Run(open);
            SignedInSession.StepUntil(() => (form = AppViewModel.Forms.CurrentForm) != null && form.Type == type && form.VisualCondition == FormVisualCondition.Opened, type + " to open");
            StepAndRefresh();
            AssertNoReportedException(mark);
            return ((BaseView<TContext>)form).Context;
        }

        /// <summary>
        /// A frame, then the contexts' refreshes that are due, which the view model otherwise runs
        /// on a later frame.
        /// </summary>
        private static void StepAndRefresh()
        {
            SignedInSession.StepFrames(1);
            SignedInSession.Run(() => AppViewModel.RefreshQueue.Refresh());
        }

        /// <summary>
        /// The form that a tap on the sector's building opens.
        /// </summary>
        protected TContext Tap<TContext>(SceneObject building, FormType type) where TContext : IContext, new()
        {
            return OpenFormBy<TContext>(type, () => AppViewModel.Forms.OpenBuilding(building));
        }

        protected TContext OpenPopup<TContext>(PopupManager popups, PopupType type, object state = null) where TContext : IContext, new()
        {
            return OpenPopupBy<TContext>(popups, type, () => popups.Open(type, state));
        }

        /// <summary>
        /// The popup of that type that the action (a caller of the program, run on the main
        /// thread) opens on the manager.
        /// </summary>
        protected TContext OpenPopupBy<TContext>(PopupManager popups, PopupType type, Action open) where TContext : IContext, new()
        {
            IPopupState popup = null;
            Action<IPopupState> onChanged = p =>
            {
                if (p.Type == type && p.IsOpened)
                {
                    popup = p;
                }
            };
            var mark = Mark();
            SignedInSession.Run(() =>
            {
                popups.PopupChanged += onChanged;
                open();
            });
            try
            {
                SignedInSession.StepUntil(() => popup != null, type + " to open");
            }
            finally
            {
                SignedInSession.Run(() => popups.PopupChanged -= onChanged);
            }
            StepAndRefresh();
            AssertNoReportedException(mark);
            return ((BaseView<TContext>)popup).Context;
        }

        /// <summary>
        /// The popup of that type that the action opens on the manager, checking that it opened
        /// once, also in the frames after it.
        /// </summary>
        protected TContext OpenPopupOnceBy<TContext>(PopupManager popups, PopupType type, Action open) where TContext : IContext, new()
        {
            var opens = 0;
            Action<IPopupState> count = p => opens += p.Type == type && p.IsOpened ? 1 : 0;
            SignedInSession.Run(() => popups.PopupChanged += count);
            var popup = OpenPopupBy<TContext>(popups, type, open);

            SignedInSession.StepFrames(3);
            SignedInSession.Run(() => popups.PopupChanged -= count);
            Assert.Equal(1, opens);
            return popup;
        }

        /// <summary>
        /// Reads the signed-in user's model on the main thread.
        /// </summary>
        protected static T ReadUser<T>(Func<UserReadContext, T> read)
        {
            return SignedInSession.ReadUser(read);
        }

        /// <summary>
        /// Changes the signed-in user's model on the main thread, as an edit of the program does.
        /// </summary>
        protected static void EditUser(Action<UserEditContext> edit)
        {
            SignedInSession.EditUser(edit);
        }

        /// <summary>
        /// Changes the static data and caches it again, as a new static data would be.
        /// </summary>
        protected static void EditStatic(Action<StaticData> change)
        {
            SignedInSession.EditStatic(change);
        }

        public virtual void Dispose()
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
            if (_mark.HasValue)
            {
                AssertNoReportedException(_mark.Value);
            }
        }

        private long Mark()
        {
            // The session's start, when this is the first use, comes before the mark.
            SignedInSession.Run(() => { });
            var mark = ConsoleLog.Instance.Count;
            if (!_mark.HasValue)
            {
                _mark = mark;
            }
            return mark;
        }

        protected static void AssertNoReportedException(long mark)
        {
            var log = ConsoleLog.Instance.Since(mark, 3000);
            if (log.Split('\n').Any(line => line.StartsWith("Exception:") || line.StartsWith("[Crashlytics] exception:")))
            {
                throw new XunitException("The program reported an exception. Log:" + Environment.NewLine + log);
            }
        }
    }
}
