/*
 * Serializable state key specialised for the treasure chest state enum.
 */
using System;
using Assets.ViewModel.Base.Forms.PromoQuests;
using Assets.Views.Common.Animations;

namespace Assets.Views.Base.Controls
{
    [Serializable]
    public class ChestStateKey : StateKey<TreasureContext.ChestState>
    {
    }
}
