using System.Collections.Generic;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Static;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;

namespace Assets.ViewModel.Base.Forms.BlackMarket
{
    /// <summary>
    /// Items tab of the market: the items for sale (first sub tab) or the additional items
    /// (second sub tab), three to a row. An id that names no item leaves its cell empty.
    /// </summary>
    public class ItemsContext : RefreshableContext
    {
        private const int ItemsPerRow = 3;

        public readonly Collection<BMItemPackContext> Rows = new Collection<BMItemPackContext>();
        public readonly IntProperty TabIndex = new IntProperty();

        public void SetItemsTab(int tabIndex)
        {
            TabIndex.Set(tabIndex);
        }

        protected override void OnEnabled()
        {
            TabIndex.OnChange += MarkAsDirty;
        }

        protected override void OnDisabled()
        {
            TabIndex.OnChange -= MarkAsDirty;
        }

        protected override void Refresh(UserReadContext user)
        {
            var data = StaticData.Current.BlackMarketData;
            var ids = TabIndex.Value == (int) BlackMarketContext.BMNestedTab.Second
                ? data.AdditionalItemsForSale
                : data.ItemsForSale;

            var rows = new List<BMItemPackContext>();
            if (ids != null)
            {
                for (var i = 0; i < ids.Length; i += ItemsPerRow)
                {
                    var row = new BMItemPackContext();
                    row.Set(ids[i], i + 1 < ids.Length ? ids[i + 1] : 0, i + 2 < ids.Length ? ids[i + 2] : 0);
                    rows.Add(row);
                }
            }
            Rows.Set(rows);
        }
    }
}
