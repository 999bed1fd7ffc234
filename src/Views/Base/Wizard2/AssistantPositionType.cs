/*
 * Puts the assistant on the left (0, the default) or on the right.
 */
namespace Assets.Views.Base.Wizard2
{
    public enum AssistantPositionType
    {
        Left = 0,
        Right = 1
    }
}
