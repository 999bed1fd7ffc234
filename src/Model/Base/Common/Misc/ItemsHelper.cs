using System.Collections.Generic;
using System.Linq;
using Assets.Model.Base.Gameplay.Items.Data;
using Assets.Model.Base.Gameplay.Quests.Data;
using Assets.Model.Base.Gameplay.Static;
using Assets.ViewModel.Base.Controls;

namespace Assets.Model.Base.Common.Misc
{
    public static class ItemsHelper
    {
        public static IEnumerable<TrophyItemContext> GetItemsTrophies(QuestBonuses bonuses)
        {
            // Returns null rather than an empty list when there are no items, so callers must
            // check for null.
            if (bonuses.Items == null) return null;
            var mapping = GetItemTypeToCountMapping(bonuses);

            var items = new List<TrophyItemContext>();
            // One trophy per entry in bonuses.Items whose type has a total, each showing the total
            // for its type. Two entries of the same type give two trophies with the same total.
            // mapping is indexed by item.Type, while its keys come from ItemsData.GetItemType(item.Id).
            items.AddRange(bonuses.Items
                .Where(item => item.Type != null && mapping.ContainsKey(item.Type))
                .Select(item => new TrophyItemContext().SetItem(item.Type, mapping[item.Type])));
            return items;
        }

        public static Dictionary<ItemType, int> GetItemTypeToCountMapping(QuestBonuses bonuses)
        {
            if (bonuses.Items == null)
                return null;

            var items = bonuses.Items;
            var result = new Dictionary<ItemType, int>();
            foreach (var item in items)
            {
                var itemType = StaticData.Current.ItemsData.GetItemType(item.Id);
                // Items whose id has no known type are left out of the totals.
                if (itemType == null) continue;

                // Counts of the same type are added up, e.g. 5 and 3 of one type give 8.
                if (!result.ContainsKey(itemType))
                    result.Add(itemType, item.Count);
                else
                    result[itemType] += item.Count;
            }
            return result;
        }
    }
}
