using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.Views.Base.Common.Binding.Core;
using Assets.Views.Common.Layouts;
using UnityEngine;

namespace Assets.Views.Base.Common.Binding.Collections
{
    public class ItemDataContext : NguiItemDataContext
    {
        private bool _contextDirty;
        private BaseLayout _layout;

        protected void Awake()
        {
            _layout = GetComponent<BaseLayout>();
        }

        public override void SetContext(IContext c)
        {
            SetContext(c, false);
        }

        public void SetContext(IContext c, bool force)
        {
            // Setting the same context again does nothing unless force is true.
            if (Context == c && !force)
                return;
            Context = c;
            UpdateContext();
            // Reruns the layout after the context changes, when one is attached.
            if (_layout != null)
                _layout.Execute();
        }

        protected virtual void OnEnable()
        {
            // A context marked dirty is refreshed when the object is enabled again.
            if (_contextDirty)
            {
                UpdateContext();
                _contextDirty = false;
            }
        }

        protected override void OnClick()
        {
        }
    }
}
