/*
 * Declares a single parameterless Click operation for a clickable UI element.
 */
namespace Assets.Views.Common.Binding.Commands
{
    public interface IUIClick
    {
        void Click();
    }
}
