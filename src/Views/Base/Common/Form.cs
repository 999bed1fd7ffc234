/*
 * Base for forms that open and close, with optional animation. Open stores the passed state on a
 * context that accepts it and marks the form closable. It then either re-enables the context or
 * activates the GameObject, and fades in through a gently-disabler component when form animation
 * is on; Close does the reverse. Animation handler calls fan out to the child handlers and skip
 * the form itself. VisualCondition is not assigned in this class; it gates Open and Close and
 * decides whether EnableContext passes through.
 */
using System;
using System.Collections.Generic;
using Assets.Model.Base;
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Common.Config;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Navigation;
using Assets.Views.Common.Binding.Utils;
using Assets.Views.Common.Animations;
using UnityEngine;

namespace Assets.Views.Base.Common
{
    // ReSharper disable once InconsistentNaming
    public abstract class Form<TContext> : BaseView<TContext>, IFormState, IAnimatedForm
        where TContext : FormContext, new()
    {
        IEnumerable<IAnimationFormHandler> _animationHandlers;
        bool IAnimatedForm.UseAnimation { get { return true; } }
        void IAnimatedForm.SetSides(Vector2 position, Vector2 size)
        {
            // Clearing the anchor keeps the rect from being pulled back to an anchor. SetRect
            // takes left, bottom, width and height, so position is the centre; for example,
            // position (0,0) with size (200,100) spans from (-100,-50).
            GameObject anchorContainer = null;
            var rect = gameObject.GetComponent<UIRect>();
            rect.SetAnchor(anchorContainer);
            rect.SetRect(-size.x / 2f + position.x, -size.y / 2f + position.y, size.x, size.y);
        }

        void IAnimationFormHandler.StartAnimation()
        {
            // The handlers are collected here and reused by EndAnimation, so StartAnimation must
            // run first. Equals(null) catches destroyed Unity objects, and skipping this avoids
            // calling back into the form itself.
            _animationHandlers = NguiUtils.GetComponentsInChildrenAs<IAnimationFormHandler>(gameObject);
            foreach(var handler in _animationHandlers)
            {
                if(handler != null && !handler.Equals(null) && !handler.Equals(this))
                {
                    handler.StartAnimation();
                }
            }
        }

        void IAnimationFormHandler.EndAnimation()
        {
            foreach (var handler in _animationHandlers)
            {
                if (handler != null && !handler.Equals(null) && !handler.Equals(this))
                {
                    handler.EndAnimation();
                }
            }
        }

        public void Open(FormOpenMethod method, object state)
        {
            // Opening a form that is already open is ignored, and the new state is not stored.
            if (VisualCondition == FormVisualCondition.Opened) return;

            var ctxWithstate = Context as IFormContextWithState;
            if (ctxWithstate != null)
            {
                ctxWithstate.RawState = state; 
            }

            Context.CanClose.Set(true);
            // An object that is already active only has its context re-enabled through the base
            // call, which bypasses the sealed gate below. Otherwise SetActive drives the enable
            // path.
            if(gameObject.activeSelf) base.EnableContext();
            else gameObject.SetActive(true);
            if(FormController.EnableFormAnimation) GentlyDisabler.EnableGently();
            OnOpened();
        }

        public void Close(FormOpenMethod method)
        {
            if (VisualCondition == FormVisualCondition.Closed) return;
            // With animation, the context is disabled at once and the disabler handles the
            // fade-out; without it, the object is deactivated immediately.
            if(FormController.EnableFormAnimation)
            {
                DisableContext();
                GentlyDisabler.DisableGently();
            }
            else gameObject.SetActive(false);
            OnClosed();
        }

        public abstract FormType Type { get; }

        public FormVisualCondition VisualCondition { get; set; }
        public bool IsLocked { get; set; }
        IGentlyDisabler _gentlyDisabler;
        IGentlyDisabler GentlyDisabler
        {
            // Looks up an existing IGentlyDisabler once and adds a UIWidgetGentlyDisabler if there
            // is none; the result is cached afterwards.
            get { return _gentlyDisabler ?? (_gentlyDisabler = GetComponent(typeof (IGentlyDisabler)) as IGentlyDisabler ?? gameObject.AddComponent<Assets.Views.Controls.MainScene.Navigation.UIWidgetGentlyDisabler>()); }
        }
        public object CurrentContextState { get { return GetRootContextState(); } }

        public object GetRootContextState()
        {
            var c = Context as IFormContextWithState;
            return c == null ? null : c.RawState;
        }
        
        protected virtual void OnOpened() { }

        protected virtual void OnClosed(){}

        /// <summary>
        /// Sealed empty so that subclasses react through OnOpened and OnClosed.
        /// </summary>
        protected sealed override void OnEnabled()
        {
        }

        protected sealed override void OnDisabled()
        {
        }

        /// <summary>
        /// Passes through only while the form is opened or opening, or when AppModel.IsActive is
        /// false.
        /// </summary>
        protected sealed override void EnableContext()
        {
            if (VisualCondition == FormVisualCondition.Opened || VisualCondition == FormVisualCondition.Opening || !AppModel.IsActive) 
                base.EnableContext();
        }
    }
}
