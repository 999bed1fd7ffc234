/*
 * Holds the view-model context that bindings below it in the hierarchy resolve their paths
 * against, and enables or disables that context when it exists.
 */
using Assets.ViewModel.Base.Common.Contextes.Core;
using UnityEngine;

namespace Assets.Views.Base.Common.Binding.Core
{
    public abstract class NguiDataContext : MonoBehaviour
    {
        public IContext Context { get; protected set; }

        public bool ContextEnabled
        {
            get { return Context != null && Context.Enabled; }
        }

        /// <summary>
        /// Subclasses returning false skip the Enable and Disable calls.
        /// </summary>
        public virtual bool HoldsContext { get { return true; }}

        protected virtual void EnableContext()
        {
            if (HoldsContext && Context != null)
                Context.Enable();
        }
        protected void DisableContext()
        {
            if (HoldsContext && Context != null)
                Context.Disable();
        }
    }
}
