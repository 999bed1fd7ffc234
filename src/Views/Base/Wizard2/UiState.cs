/*
 * Marks a piece of UI as Opened (0, the default) or Closed.
 */
namespace Assets.Views.Base.Wizard2
{
    public enum UiState
    {
        Opened = 0,
        Closed = 1
    }
}
