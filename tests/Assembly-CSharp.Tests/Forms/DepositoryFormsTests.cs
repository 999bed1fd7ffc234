using System.Linq;
using Assets.Model.Base.Gameplay.Items;
using Assets.Model.Base.Gameplay.Items.Data;
using Assets.Model.Base.Gameplay.Static.Data;
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Forms.Depository;
using Json;
using Xunit;

namespace Assembly_CSharp.Tests.Forms
{
    public class DepositoryFormsTests : FormJobs
    {
        [Fact]
        public void TheDepositorysResourcesTabListsTheUsersResourceItems()
        {
            StaticItemsData kept = null;
            EditStatic(s =>
            {
                kept = s.ItemsData;
                s.ItemsData = "{\"i\":[{\"i\":9701,\"v\":1,\"e\":5,\"g\":{\"n\":{\"c\":\"Crate\"}},\"r\":{\"m\":100}}]}".FromJsonStr<StaticItemsData>(false);
            });
            EditUser(u => u.RawGameData.ItemsData.AddItem(new ItemObject(9701, 3)));
            try
            {
                var depository = OpenForm<DepositoryContext>(FormType.DepositoryForm, new DepositoryContext.State { TabToOpen = DepositoryContext.Tab.Resources });

                var crate = depository.Resources.Collection.Single().dFirstItemContext;
                Assert.Equal(9701, crate.TypeId.Value);
                Assert.Equal("Crate", crate.Name.Value);
                Assert.False(depository.Resources.Collection.Single().HasSecond.Value);
            }
            finally
            {
                EditUser(u => u.RawGameData.ItemsData.Items.RemoveAll(i => i.Id == 9701));
                EditStatic(s => s.ItemsData = kept);
            }
        }
    }
}
