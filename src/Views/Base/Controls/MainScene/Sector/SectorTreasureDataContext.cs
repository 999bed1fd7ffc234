/*
 * Holds a context together with the SectorBinding it belongs to, and gives subclasses hooks for a
 * change of either one. SetContext assigns the parent view first and then any changed context, so
 * OnContextChanged can already read the new ParentView; OnParentViewChanged runs last. A null
 * parent view leaves the previous one in place, and passing the same context again skips the
 * context hooks.
 */
using Assets.Views.Base.Common.Binding.Core;
using Assets.Views.Base.Controls.MainScene.Sector.Building;
using Assets.ViewModel.Base.Common.Contextes.Core;
using UnityEngine;
using Assets.ViewModel.Base.Controls.MainScene.Sector;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay.Static;

namespace Assets.Views.Base.Controls.MainScene.Sector
{
    public class SectorTreasureDataContext : NguiVariableDataContext
    {
        private bool _resetBindings;

        public SectorBinding ParentView { get; private set; }

        protected override bool UpdateBindingsOnContextUpdate { get { return _resetBindings; } }
        public void SetContext(IContext context, SectorBinding parentView)
        {
            bool parentViewChanged = false;
            if(parentView != null && ParentView != parentView) {
                ParentView = parentView;
                parentViewChanged = true;
            }
            
            if (Context != context)
            {
                Context = context;
                OnContextChanged();
                UpdateContext();
            }

            if(parentViewChanged) {
                OnParentViewChanged();
            }
        }

        protected virtual void OnContextChanged() {
        }

        protected virtual void OnParentViewChanged() {
        }

        /// <summary>
        /// The flag is one-shot: it keeps UpdateBindingsOnContextUpdate true until the next
        /// EnableContext clears it.
        /// </summary>
        protected void ResetBindingsCache()
        {
            _resetBindings = true;
        }

        protected override void EnableContext()
        {
            base.EnableContext();
            _resetBindings = false;
        }
    }
}
