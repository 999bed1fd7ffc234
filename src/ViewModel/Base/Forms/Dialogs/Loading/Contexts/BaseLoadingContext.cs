using Assets.Model.Base.Common;
using Assets.Model.Base.Common.Events;
using Assets.ViewModel.Base.Common.Contextes;

namespace Assets.ViewModel.Base.Forms.Dialogs.Loading.Contexts
{
    /// <summary>
    /// Base of the loading screen contexts: while enabled, each loading stage that the start and
    /// the login commands dispatch (StaticEvent.DispatchEnqueue(GlobalEventGameLoadingProgress.X))
    /// reaches HandleStatus on the main thread.
    /// </summary>
    public abstract class BaseLoadingContext : SimpleContext
    {
        private const string Tag = "GameLoadingProgress";

        /// <summary>
        /// Called by the view when it starts, before any stage arrives.
        /// </summary>
        public virtual void Init()
        {
        }

        protected abstract void HandleStatus(GlobalEventGameLoadingProgress e);

        protected override void OnEnabled()
        {
            StaticEvent.SubscribeAsyncOnMainThread<GlobalEventGameLoadingProgress>(Tag, HandleStatus);
        }

        protected override void OnDisabled()
        {
            StaticEvent.Unsubscribe<GlobalEventGameLoadingProgress>(HandleStatus);
        }
    }
}
