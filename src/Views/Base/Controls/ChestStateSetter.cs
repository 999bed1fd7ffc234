/*
 * Animation state setter for treasure chest states, keyed by ChestStateKey.
 */
using Assets.ViewModel.Base.Forms.PromoQuests;
using Assets.Views.Common.Animations;

namespace Assets.Views.Base.Controls
{
    public class ChestStateSetter: AnimationStateSetter<TreasureContext.ChestState, ChestStateKey>
    {
    }
}
