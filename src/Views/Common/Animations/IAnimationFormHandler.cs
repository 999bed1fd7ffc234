/*
 * Gives a form hooks to call as an animation starts and as it ends.
 */
namespace Assets.Views.Common.Animations
{
    public interface IAnimationFormHandler
    {
        void StartAnimation();
        void EndAnimation();
    }
}
