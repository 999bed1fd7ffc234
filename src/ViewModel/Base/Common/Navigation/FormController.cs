using System;
using Assets.Views.Common.Animations;

namespace Assets.ViewModel.Base.Common.Navigation
{
    /// <summary>
    /// Opens and closes single forms for the FormManager and keeps their visual condition. With
    /// form animation on, the move is left to the animation controller found under the forms layer;
    /// otherwise, or when there is none, the form is switched at once.
    /// </summary>
    public class FormController
    {
        /// <summary>
        /// Set from the app view at start; forms read it to choose a gentle fade or a plain switch.
        /// </summary>
        public static bool EnableFormAnimation = true;

        private readonly IAnimationFormController _immediateController = new ImmediateController();

        public IAnimationFormController FormAnimationController
        {
            get
            {
                if (!EnableFormAnimation)
                {
                    return _immediateController;
                }
                var controller = AppViewModel.Layers.GetChildComponent(LayerId.Forms, typeof(IAnimationFormController)) as IAnimationFormController;
                return controller ?? _immediateController;
            }
        }

        /// <summary>
        /// A chain that starts (Clean) also brings up the forms background. onStateChanged hears
        /// Opening first and Opened once the form is in place.
        /// </summary>
        public void OpenForm(IForm form, FormOpenMethod method, object state, Action<IForm> onStateChanged)
        {
            if (method == FormOpenMethod.Clean)
            {
                AppViewModel.Forms.ShowBackground();
            }

            SetCondition(form, FormVisualCondition.Opening, onStateChanged);

            var controller = FormAnimationController;
            var animated = form as IAnimatedForm;
            if (animated == null || !animated.UseAnimation || controller == _immediateController)
            {
                form.Open(method, state);
                SetCondition(form, FormVisualCondition.Opened, onStateChanged);
                return;
            }

            animated.StartAnimation();
            controller.AnimateOpenForm(animated, method, state, () =>
            {
                animated.EndAnimation();
                SetCondition(form, FormVisualCondition.Opened, onStateChanged);
            });
        }

        /// <summary>
        /// onClosed runs after the form reached Closed; with animation that is when the controller
        /// reports the move done.
        /// </summary>
        public void CloseForm(IForm form, FormOpenMethod method, Action<IForm> onStateChanged, Action onClosed)
        {
            SetCondition(form, FormVisualCondition.Closing, onStateChanged);
            form.Close(method);

            var controller = FormAnimationController;
            var animated = form as IAnimatedForm;
            if (animated == null || !animated.UseAnimation || controller == _immediateController)
            {
                OnClosed(form, onStateChanged, onClosed);
                return;
            }

            controller.AnimateCloseForm(animated, method, () => OnClosed(form, onStateChanged, onClosed));
        }

        private static void OnClosed(IForm form, Action<IForm> onStateChanged, Action onClosed)
        {
            SetCondition(form, FormVisualCondition.Closed, onStateChanged);
            if (onClosed != null)
            {
                onClosed();
            }
        }

        private static void SetCondition(IForm form, FormVisualCondition condition, Action<IForm> onStateChanged)
        {
            form.VisualCondition = condition;
            if (onStateChanged != null)
            {
                onStateChanged(form);
            }
        }

        /// <summary>
        /// Stands in for the animation controller when forms switch without animation; clicks are
        /// blocked only while a caller says so.
        /// </summary>
        private class ImmediateController : IAnimationFormController
        {
            private bool _clickActive = true;

            public void AnimateOpenForm(IAnimatedForm form, FormOpenMethod method, object state, Action onOpened)
            {
                form.Open(method, state);
                onOpened();
            }

            public void AnimateCloseForm(IAnimatedForm form, FormOpenMethod method, Action onClosed)
            {
                onClosed();
            }

            public bool ClickActive
            {
                get { return _clickActive; }
                set { _clickActive = value; }
            }
        }
    }
}
