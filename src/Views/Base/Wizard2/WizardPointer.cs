/*
 * Chooses the pointer or shade style to show, with None as zero.
 */
namespace Assets.Views.Base.Wizard2
{
    public enum WizardPointer
    {
        None = 0,
        FullShade = 1,
        PointingShade = 2,
        PointerOnly = 3,
        LockOnly = 4
    }
}
