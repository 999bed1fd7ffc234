/*
 * Holds one item, given as a type and count, together with its display name, for a bank details
 * entry.
 */
using System.Collections.Generic;
using Assets.Model.Base.Gameplay.Items.Data;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Forms.Depository;

namespace Assets.ViewModel.Base.Forms.Bank
{
    public class BankDetailsContext : SimpleContext
    {
        public readonly StringProperty ItemDescription = new StringProperty();
        public readonly ItemContext ItemEntity = new ItemContext();

        public BankDetailsContext()
        { }

        /// <summary>
        /// The count goes to ItemEntity, while the description comes from the item type's graphics
        /// name.
        /// </summary>
        public void Set(KeyValuePair<ItemType, int> pair)
        {
            ItemEntity.Set(pair.Key, pair.Value, true);
            ItemDescription.Set(pair.Key.GraphicsInfo.Name);
        }
    }
}
