/*
 * Asks a scroll view to reset or restrict itself after a set number of frames whenever a bound
 * property changes, a bound collection's items change, or, optionally, the bound context fires its
 * enabled action. Bind subscribes DoAction to whichever of these sources resolve and caches them
 * in private fields, and Unbind uses those cached fields to remove the same handlers.
 */
using UnityEngine;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.Views.Base.Common.Binding.Core;
using Assets.Views.Common.Binding.Core;
using Assets.Views.Common.UI;
using Collection = Assets.ViewModel.Base.Common.Contextes.Core.Collection;

namespace Assets.Views.Common.BindingListeners
{
    public class ScrollViewResetListener : NguiBinding 
    {
        public enum AfterDelayAction
        {
            Reset = 0,
            Restrict
        }

        public ScrollView           ScrollView;
        public BindingPath          PropertyPath;
        public BindingPath          CollectionPath;
        public AfterDelayAction     ActionType;
        public int                  NumFramesDelay;
        public bool                 DoActionOnEnable = true;

        private Context             _context;
        private Property            _property;
        private IContextCollection  _collection;
            
        protected override void RegisterPaths()
        {
            RegisterPath(ref PropertyPath);
            RegisterPath(ref Path);
            RegisterPath(ref CollectionPath);
        }

        protected override void Bind()
        {
            // An empty Path is replaced with "#" before the context lookup below.
            if (Path.ToString() == string.Empty)
                Path.SetPath("#");

            if (!PropertyPath.Empty)
            {
                _property = FindProperty(PropertyPath);
                if (_property != null)
                    _property.OnChange += DoAction;
            }
            if(!CollectionPath.Empty)
            {
                _collection = FindCollection(CollectionPath);
                if (_collection != null)
                    _collection.OnItemsChanged += DoAction;
            }

            // Returning here still leaves the property and collection subscriptions made above
            // active.
            var context = GetContext(Path);
            if (context == null)
                return;
            // A context that is not a Context leaves _context null, so the enabled-action hook is
            // skipped.
            _context = context as Context;
            if (_context != null && DoActionOnEnable)
                _context.OnEnabledAction += DoAction;
        }

        protected override void Unbind()
        {
            if (_context != null && DoActionOnEnable)
                _context.OnEnabledAction -= DoAction;

            if (_property != null)
                _property.OnChange -= DoAction;

            if(_collection != null)
                _collection.OnItemsChanged -= DoAction;
        }

        protected void DoAction()
        {
            // Unity's bool test treats a destroyed component as missing, so a lost reference falls
            // back to the nearest ScrollView on this object or a parent.
            if (!ScrollView)
            {
                ScrollView = GetComponentInParent<ScrollView>();
            }
            if (ScrollView != null)
            {
                UIScrollView.ActionAfterEnabled action;
                // Any ActionType value outside the two listed ones maps to None; NumFramesDelay is
                // passed through unchanged.
                switch (ActionType)
                {
                        case AfterDelayAction.Reset:
                        action = UIScrollView.ActionAfterEnabled.Reset;
                        break;
                        case AfterDelayAction.Restrict:
                        action = UIScrollView.ActionAfterEnabled.Restrict;
                        break;
                    default:
                        action = UIScrollView.ActionAfterEnabled.None;
                        break;
                }

                ScrollView.DoActionWithDelay(NumFramesDelay, action);
            }
        }
    }
}
