/*
 * Base view for the main scene's global map. Awake fetches the map context from AppViewModel and
 * stores it in both the typed and the base Context before base.Awake runs, then calls OnAwake.
 * Enabling calls Bind, while disabling and destroying call Unbind, so subclasses override these
 * hooks instead of the sealed Unity callbacks.
 */
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Controls.MainScene.Map;
using Assets.Views.Base.Common;

namespace Assets.Views.Base.Controls.MainScene.Map
{
    public class GlobalMapBaseView : BaseView
    {
        public new GlobalMapContext Context { get; private set; }

        public sealed override bool HoldsContext
        {
            get { return false; }
        }

        protected sealed override void Awake()
        {
            Context = AppViewModel.MainScene.Context.GlobalMap;
            base.Context = Context;

            base.Awake();
            OnAwake();
        }

        protected sealed override void OnEnabled()
        {
            Bind();
        }

        protected sealed override void OnDisabled()
        {
            Unbind();
        }

        protected sealed override void OnDestroy()
        {
            Unbind();
            OnDestroyed();
        }

        protected virtual void Bind()
        {
        }

        protected virtual void Unbind()
        {
        }

        protected virtual void OnAwake()
        {
        }

        protected virtual void OnDestroyed()
        {
        }
    }
}
