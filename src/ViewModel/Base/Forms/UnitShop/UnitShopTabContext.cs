/*
 * Builds the list of purchasable units shown on one shop tab, chosen by the constructor's tab
 * value. Initialize loads the list once from static scene object types, keeping only those whose
 * troop group belongs to the tab. Refresh is empty, so nothing here rebuilds the list after
 * Initialize.
 */
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Troops;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using System.Collections.Generic;
using System.Linq;

namespace Assets.ViewModel.Base.Forms.UnitShop
{
    public class UnitShopTabContext : RefreshableContext
    {
        public readonly Collection<UnitShopItemContext> Collection = new Collection<UnitShopItemContext>();

        private readonly UnitShopContext.Tab _tab;

        public UnitShopTabContext(UnitShopContext.Tab tab)
        {
            _tab = tab;
        }

        /// <summary>
        /// Maps each tab to the troop group ids it shows. A tab without an entry here makes the
        /// lookup in LoadUnits throw KeyNotFoundException. Every entry lists one group, but
        /// AnyGroup accepts several.
        /// </summary>
        private static readonly Dictionary<int, int[]> TabsGroups = new Dictionary<int, int[]>
        {
            {(int)UnitShopContext.Tab.Cybernetic,      new[]{(int)TroopsGroupId.Human}  },
            {(int)UnitShopContext.Tab.Android,         new[]{(int)TroopsGroupId.Android}},
            {(int)UnitShopContext.Tab.Armoured,        new[]{(int)TroopsGroupId.Light}  },
            {(int)UnitShopContext.Tab.UnitCarriers,    new[]{(int)TroopsGroupId.Carriers}}
        };

        protected override void Initialize(UserReadContext user)
        {
            LoadUnits(user);
        }

        private void LoadUnits(UserReadContext user)
        {
            var groups = TabsGroups[(int)_tab];

            // A type qualifies only if it has troop and sale info, a nonzero sale limit, is not a
            // strategy unit, is not hidden in the shop, and is in one of the tab's groups. Sorting
            // descending on "not locked" puts unlocked units first because true sorts above false.
            // Ties are ordered by id, so ids 5 (locked), 3 and 7 (unlocked) become 3, 7, 5.
            var res = StaticData.Current.SceneObjectTypes
                .Where(sot => sot.TroopsInfo != null && sot.SaleableInfo != null && sot.SaleableInfo.Limit != 0 &&
                       !((TroopsTypeId)sot.Id).IsStrategyUnit() && !sot.SaleableInfo.HideInShop && AnyGroup(groups, sot))
                .Select(sot => new UnitShopItemContext(sot, UnitShopItemContext.ContentType.Simple))
                .OrderByDescending(context => !user.Buying.GetBuyingObject(context.Sot).Buyable.IsLocked)
                .ThenBy(context => context.Sot.Id)
                .ToList();

            Collection.Set(res);
        }

        /// <summary>
        /// Linear scan over the tab's group ids; an empty array always yields false.
        /// </summary>
        private static bool AnyGroup(int[] groups, SceneObjectType sot)
        {
            for (var n = 0; n < groups.Length; n++)
            {
                if (groups[n] == (int)sot.TroopsInfo.GroupId)
                {
                    return true;
                }
            }

            return false;
        }

        protected override void Refresh(UserReadContext user)
        {
        }
    }
}
