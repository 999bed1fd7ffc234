/*
 * Animates opening and closing of animated forms and exposes a ClickActive switch. Each animation
 * is given the form and its FormOpenMethod.
 */
using System;

using Assets.ViewModel.Base.Common.Navigation;

using JetBrains.Annotations;

namespace Assets.Views.Common.Animations
{
    public interface IAnimationFormController
    {
        /// <summary>
        /// state may be null, but onOpened must not be; it is the continuation to run once the form
        /// is open.
        /// </summary>
        void AnimateOpenForm(
            IAnimatedForm form,
            FormOpenMethod method,
            [CanBeNull] object state,
            [NotNull] Action onOpened);

        /// <summary>
        /// onClosed is marked not-null and is the continuation to run once the close animation
        /// completes.
        /// </summary>
        void AnimateCloseForm(
            IAnimatedForm form,
            FormOpenMethod method,
            [NotNull] Action onClosed);

        bool ClickActive { get; set; }
    }
}
