/*
 * Chooses the side an arrow points from, or None, which is zero.
 */
namespace Assets.Views.Base.Wizard2
{
    public enum WizardArrow
    {
        None = 0,
        Left = 1,
        Top = 2,
        Right = 3,
        Bottom = 4
    }
}
