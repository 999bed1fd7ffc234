/*
 * Describes a promotion offer tied to a user, with its prize and trigger state. GetAllItemTypes
 * gathers item types from the primary and secondary prizes, and GetResources reads resources from
 * the merged prize.
 */
using System.Collections.Generic;
using Assets.Model.Base.Common.Misc;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Items.Data;
using Assets.Model.Base.Gameplay.LoyalityProgram.Data;
using Json;

namespace Assets.Model.Base.Gameplay.Quests.Data {
    public class UserPromotionOffer {
        [JsonAttribute("i")] public long OfferId;
        [JsonAttribute("o")] public PromotionOfferTypeId TypeId;
        [JsonAttribute("z")] public UnitedPrize Prize;
        [JsonAttribute("s")] public TriggerPromotionStateId State;
        //<param name="TriggerTypeId.Gift">Подарочная коробка</param>
        //<param name="TriggerTypeId.AttackBoss">Атака босса (Низкий уровень)</param>
        //<param name="TriggerTypeId.StarterPack">Стартовый набор (Средний уровень)</param>
        //<param name="TriggerTypeId.LuckyGift">Удачный подарок (Высокий уровень)</param>
        [JsonAttribute("tti")] public TriggerGroupId? TriggerTypeId;
        [JsonAttribute(".d")] public double ShowDelayMinutes;
        /// <summary>
        /// Filled on the first GetAllItemTypes call and returned as the same list afterwards, so
        /// later changes to Prize are not reflected and every caller shares one list.
        /// </summary>
        private List<ItemType> _itemsTypes;

        public List<ItemType> GetAllItemTypes() {
            if (_itemsTypes != null) return _itemsTypes;
            _itemsTypes = new List<ItemType>();
            if (Prize != null) {
                if (Prize.PrimaryPrize != null) _itemsTypes.AddRange(Prize.PrimaryPrize.GetItemTypes());
                if (Prize.SecondaryPrize != null) _itemsTypes.AddRange(Prize.SecondaryPrize.GetItemTypes());
            }
            return _itemsTypes;
        }

        public Resources GetResources() {
            // Prize must be set; a missing merged prize or missing resources yields null.
            UserPrize merged = Prize.MergedPrize;
            if (merged == null || merged.Resources == null) return null;
            return merged.Resources;
        }
    }
}
