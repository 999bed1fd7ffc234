/*
 * Base context that tracks its own enabled flag and cascades enable and disable to the children
 * held in a ContextChildren built over itself. On enable the subclass hook runs before the
 * children; on disable the children go first and the hook runs last. A repeated call in the
 * current state does nothing.
 */
using Assets.ViewModel.Base.Common.Contextes.Core;

namespace Assets.ViewModel.Base.Common.Contextes
{
    public abstract class SimpleContext : Context
    {
        private bool _enabled;
        private readonly ContextChildren _children;

        protected SimpleContext()
        {
            _children = new ContextChildren(this);
        }

        protected virtual void OnEnabled()
        {
        }

        protected virtual void OnDisabled()
        {
        }

        protected virtual void EnableChildren()
        {
            _children.Enable();
        }

        protected virtual void DisableChildren()
        {
            _children.Disable();
        }

        public sealed override bool Enabled
        {
            get
            {
                return _enabled;
            }
        }

        /// <summary>
        /// The flag is set before OnEnabled runs, so hooks already see Enabled as true.
        /// </summary>
        protected sealed override void EnableImpl()
        {
            if (_enabled)
                return;

            _enabled = true;
            OnEnabled();
            EnableChildren();
        }

        protected sealed override void DisableImpl()
        {
            if (!_enabled)
                return;

            _enabled = false;
            DisableChildren();
            OnDisabled();
        }
    }
}
