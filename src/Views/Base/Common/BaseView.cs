using System.Reflection;
using Assets.Model.Base.Common.Logging;
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.Views.Base.Common.Binding.Core;

namespace Assets.Views.Base.Common
{
    /// <summary>
    /// Base of views: enabling refreshes the context and the app refresh queue before the OnEnabled
    /// hook runs.
    /// </summary>
    public abstract class BaseView : NguiDataContext
    {
        protected static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        protected BaseView()
        {
        }

        protected virtual void OnEnabled()
        {
        }

        protected virtual void OnDisabled()
        {
        }

        protected virtual void Awake()
        {
        }

        private void OnEnable()
        {
            EnableContext();
            // Refresh runs after EnableContext and before the subclass hook.
            AppViewModel.RefreshQueue.Refresh();
            OnEnabled();
        }

        private void OnDisable()
        {
            DisableContext();
            OnDisabled();
        }

        protected virtual void OnDestroy()
        {
        }
    }

    public abstract class BaseView<TContext> : BaseView
        where TContext : IContext, new()
    {
        protected BaseView()
        {
        }

        public new TContext Context
        {
            get { return (TContext) base.Context; }
        }

        /// <summary>
        /// Sealed so a TContext is always created before any base Awake logic; subclasses cannot
        /// replace this step.
        /// </summary>
        protected sealed override void Awake()
        {
            base.Context = new TContext();
            base.Awake();
        }
    }
}
