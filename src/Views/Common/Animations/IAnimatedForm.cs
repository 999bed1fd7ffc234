/*
 * Combines IForm and IAnimationFormHandler into a form that can be animated. It adds SetSides,
 * which takes a position and a size, and a UseAnimation flag whose getter is marked as used
 * implicitly.
 */
using Assets.ViewModel.Base.Common.Navigation;

using JetBrains.Annotations;

using UnityEngine;

namespace Assets.Views.Common.Animations
{
    public interface IAnimatedForm : IForm, IAnimationFormHandler
    {
        void SetSides(
            Vector2 position,
            Vector2 size);

        bool UseAnimation { [UsedImplicitly] get; }
    }
}
