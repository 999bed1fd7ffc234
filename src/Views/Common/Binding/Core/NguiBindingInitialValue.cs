/*
 * Chooses where a binding takes its first value from, the model (default) or the view.
 */
namespace Assets.Views.Common.Binding.Core
{
    public enum NguiBindingInitialValue
    {
        TakeFromModel,
        TakeFromView
    }
}
