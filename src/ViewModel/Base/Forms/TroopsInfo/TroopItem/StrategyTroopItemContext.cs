/*
 * Computes the capacity and bonus text for one strategy troop type from its troop count and the
 * actual support group. Set records the type and hands off to Refresh, which callers can run again
 * with new counts; Refresh does nothing until a type has been set.
 */
using System.Collections.Generic;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Common.Misc;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Controls;

namespace Assets.ViewModel.Base.Forms.TroopsInfo.TroopItem
{
    public class StrategyTroopItemContext : SimpleContext
    {
        public SceneObjectType SceneObjectType;

        public readonly StringProperty Capacity = new StringProperty();
        public readonly LongProperty MaxCapacity = new LongProperty();
        public readonly FloatProperty SupportGroupCapacityVal = new FloatProperty();
        public readonly StringProperty Bonus = new StringProperty();
        public readonly StringProperty MaxBonus = new StringProperty();

        /// <summary>
        /// Current bonus after it is capped at the maximum allowed for the present troop count.
        /// </summary>
        public double CurrBonus { get; private set; }


        public void Set(UserReadContext user, SceneObjectType sceneObjectType, TroopsCount strategyCount,
            Dictionary<int, long> realSupportGroup)
        {
            SceneObjectType = sceneObjectType;
            Refresh(user, realSupportGroup, strategyCount);
        }

        public void Refresh(UserReadContext user, Dictionary<int, long> realSupportGroup, TroopsCount count)
        {
            if (SceneObjectType == null) return;
            
            // Capacity per unit times the troop count, or 0 when the count is unknown: 50 per unit
            // and 4 units give 200.
            var supportCapacity = count.TotalCount != null ? SceneObjectType.TroopsInfo.SupportParameters.Capacity * count.TotalCount.Value : 0;
            var realSupportCount = TroopsItemHelper.GetSupportGroupCount(realSupportGroup);
            Capacity.Set(TroopsItemHelper.GetCapacityText(realSupportCount, supportCapacity));
            // Fill ratio, guarded against zero capacity: 150 in the real group against a capacity
            // of 200 gives 0.75.
            SupportGroupCapacityVal.Set(supportCapacity == 0
                ? 0
                : (float) realSupportCount / (float) supportCapacity);

            var strategyCountValue = count.TotalCount != null ? count.TotalCount.Value : 0;
            var maxBonus = user.Troops.GetStrategyMaxBonus(SceneObjectType, strategyCountValue);
            var currBonus = TroopsItemHelper.GetStrategyBonus(user, realSupportGroup, SceneObjectType, maxBonus);

            // Caps the bonus from the real group so it never shows above the maximum that the
            // troop count allows.
            CurrBonus = currBonus > maxBonus ? maxBonus : currBonus;

            var powerText = Localizer.Instance.Localize("forms-troopsSending-strategyTroop-bonus");
            Bonus.Set(string.Format("{0} {1}[-]/{2}", powerText, CurrBonus, maxBonus));
        }
    }
}
