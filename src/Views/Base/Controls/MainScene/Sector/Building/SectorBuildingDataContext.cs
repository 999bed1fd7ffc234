/*
 * Sets a building's context and its owning SectorBinding together, running the context hooks
 * before the parent-view hook. A one-shot flag lets subclasses ask for bindings to be rebuilt on
 * the next context update.
 */
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.Views.Base.Common.Binding.Core;
using Assets.Views.Common;

namespace Assets.Views.Base.Controls.MainScene.Sector.Building
{
    public class SectorBuildingDataContext : NguiVariableDataContext
    {
        private bool _resetBindings;

        protected override bool UpdateBindingsOnContextUpdate { get { return _resetBindings; } }

        public SectorBinding ParentView { get; private set; }

        public void SetContext(IContext context, SectorBinding parentView)
        {
            var parentViewChanged = false;
            // A null parentView keeps the current one instead of clearing it.
            if (parentView != null && ParentView != parentView)
            {
                ParentView = parentView;
                parentViewChanged = true;
            }

            if (Context != context)
            {
                Context = context;
                UpdateContext();
                OnContextChanged();
            }

            if (parentViewChanged)
            {
                OnParentViewChanged();
            }
        }

        protected virtual void OnContextChanged()
        {
        }

        protected virtual void OnParentViewChanged()
        {
        }

        protected void ResetBindingsCache()
        {
            // Stays true until EnableContext next runs, and while it is true
            // UpdateBindingsOnContextUpdate reports that bindings should be updated.
            _resetBindings = true;
        }

        protected override void EnableContext()
        {
            base.EnableContext();
            _resetBindings = false;
        }
    }
}
