/*
 * One row in a bonus list. It wraps a WonderBonusContext, marks whether the bonus is positive and
 * tracks a highlight flag. A click passes the bonus id to OnClick when a callback has been
 * assigned.
 */
using System;
using Assets.Model.Base.Gameplay.Static.Data;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;

namespace Assets.ViewModel.Base.Forms.Wonder
{
    public class WonderBonusSelectItemContext : SimpleContext
    {
        public readonly WonderBonusContext Bonus = new WonderBonusContext();
        public readonly BoolProperty IsPositive = new BoolProperty(true);
        public readonly BoolProperty ItemSelected = new BoolProperty();

        public Action<int> OnClick;

        public WonderBonusSelectItemContext(WonderBonus bonus)
        {
            Bonus.Set(bonus);
            // The kind comes from the bonus itself. Anything other than Positive shows as not
            // positive.
            IsPositive.Set(bonus.Kind == WonderBonusKind.Positive);
        }

        public void OnClickCallback()
        {
            if (OnClick != null)
            {
                OnClick(Bonus.BonusId.Value);
            }
        }
    }
}
