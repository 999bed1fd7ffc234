/*
 * Declares a form bound to a TechnologyFormContextTdr context that reports
 * FormType.TechnologyFormTdr as its type.
 */
using Assets.Views.Base.Common;
using Assets.ViewModel.Forms.ScientificCenter;
using Assets.ViewModel.Base;

public class TechnologyFormTdr : Form<TechnologyFormContextTdr>
{
    public override FormType Type
    {
        get { return FormType.TechnologyFormTdr; }
    }
}
