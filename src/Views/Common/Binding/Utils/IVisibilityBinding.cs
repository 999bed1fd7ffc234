/*
 * Reports a binding's overall, object and component visibility, and lets it invalidate its parent.
 */
namespace Assets.Views.Common.Binding.Utils
{
    public interface IVisibilityBinding
    {
        void InvalidateParent();
        bool Visible { get; }
        bool ObjectVisible { get; }
        bool ComponentVisible { get; }
    }
}
