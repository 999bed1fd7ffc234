/*
 * A BaseView typed to NavigationCalculatorContext, with no members beyond those BaseView provides.
 */
using Assets.ViewModel.Base.Controls.MainScene.NavigationCalculator;
using Assets.Views.Base.Common;

namespace Assets.Views.Base.Controls.MainScene.Navigation
{
    public class NavigationCalculatorView : BaseView<NavigationCalculatorContext>
    {
    }
}
