/*
 * Builds the troop items of one column from the troops-by-type dictionary in Params. Each item
 * shares the column's group, owner type and usage type, and gets its own type, count and regular
 * or strategy kind. Set rebuilds everything on each call, so the column shows only the last data
 * it was given.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Model.Base.Common.Misc;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;
using Assets.Model.Base.Gameplay.Troops;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Controls;
using Assets.ViewModel.Base.Forms.TroopsInfo.TroopItem;

namespace Assets.ViewModel.Base.Forms.TroopsInfo.TroopsClassification
{
    /// <summary>
    /// One column of a troop group: the troops of one kind (attacking, defensive or recon), one
    /// item per troop type in type id order. The column is hidden when it has no troops.
    /// </summary>
    public class TroopsKindIdContext : SimpleContext
    {
        public struct Params
        {
            public Dictionary<SceneObjectType, TroopsCount> Troops;
            public TroopsKindId KindId;
            public TroopsGroupId GroupId;
            public TroopsUsageType TroopsUsageType;
            public TroopsOwnerType TroopsOwnerType;
            public Dictionary<int, long> BunkerTroops;
        }

        public readonly Collection<TroopItemContext> KindIdTroops = new Collection<TroopItemContext>();
        public readonly IntProperty KindId = new IntProperty();
        public readonly BoolProperty IsVisible = new BoolProperty();

        public void Set(UserReadContext user, Params data)
        {
            KindId.Set((int) data.KindId);

            var items = new List<TroopItemContext>();
            // A null Troops dictionary gives an empty list, which still replaces the earlier items
            // and hides the column.
            if (data.Troops != null)
            {
                // Dictionary order is not defined, so items are sorted by type id to keep the
                // column stable between refreshes: ids 12, 3 and 7 come out as 3, 7, 12.
                foreach (var troop in data.Troops.OrderBy(pair => pair.Key.Id))
                {
                    var item = new TroopItemContext();
                    item.Set(new TroopItemContext.Params
                    {
                        Sot = troop.Key,
                        Count = troop.Value,
                        TroopsOwnerType = data.TroopsOwnerType,
                        GroupId = data.GroupId,
                        TroopType = troop.Key.IsStrategist ? TroopsItemHelper.TroopType.Strategy : TroopsItemHelper.TroopType.Regular,
                        UsageType = data.TroopsUsageType
                    });
                    items.Add(item);
                }
            }

            KindIdTroops.Set(items);
            IsVisible.Set(items.Count > 0);
        }
    }
}
