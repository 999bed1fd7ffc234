/*
 * Item context that also publishes a Description string, filled from the item type's graphics name
 * each time an item is set.
 */
using Assets.Model.Base.Gameplay.Items.Data;
using Assets.Model.Base.Gameplay.Static;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Forms.Depository;

namespace Assets.ViewModel.Base.Common
{
    public class DetailedItemContext : ItemContext
    {
        public readonly StringProperty Description = new StringProperty();

        /// <summary>
        /// Looks up the type by id in the current static data. An unknown id returns null and
        /// leaves every property unchanged; otherwise it returns this for chaining.
        /// </summary>
        public virtual DetailedItemContext Set(int itemTypeId, int count, bool showCount = true, bool canBeSold = false, System.Action useAction = null)
        {
            ItemType itemType;
            if (!StaticData.Current.ItemTypesById.TryGetValue(itemTypeId, out itemType))
                return null;

            Set(itemType, count, showCount, canBeSold, useAction);

            return this;
        }

        /// <summary>
        /// Base properties are set first, then Description.
        /// </summary>
        public override ItemContext Set(ItemType itemType, int count, bool showCount = true, bool canBeSold = false, System.Action useAction = null)
        {
            base.Set(itemType, count, showCount, canBeSold, useAction);

            Description.Set(itemType.GraphicsInfo.Name);

            return this;
        }
    }
}
