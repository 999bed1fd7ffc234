/*
 * Gives a component hooks that are called before it is enabled or disabled.
 */
namespace Assets.Views.Common.Utils
{
    public interface IActivatingPreEvent
    {
        void OnPreEnable();
        void OnPreDisable();
    }
}
