using System.Collections.Generic;
using System.Linq;
using Assembly_CSharp.Tests.Session;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Items.Data;
using Assets.Model.Base.Gameplay.Static.Data;
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Forms.Boost;
using Json;
using Xunit;
using static Assembly_CSharp.Tests.Forms.FormSteps;

namespace Assembly_CSharp.Tests.Forms
{
    /// <summary>
    /// The boost popup of a resource's production, opened as the senate's statistics open it.
    /// </summary>
    public class BoostPopupsTests : FormJobs
    {
        [Fact]
        public void TheProductionBoostListsTheItemsThatBoostItsResourceAndActivatesOne()
        {
            // Item 9631 boosts the credits by 25, item 9632 only the uranium; the user holds both.
            var items = new List<ItemType>
            {
                "{'i':9631,'v':14,'a':true,'g':{'d':{'c':'Credits boost'}},'s':{'p':{'g':20}},'n':{'r':{'m':25},'d':3600}}".Replace('\'', '"').FromJsonStr<ItemType>(false),
                "{'i':9632,'v':14,'a':true,'g':{'d':{'c':'Uranium boost'}},'s':{'p':{'g':20}},'n':{'r':{'u':25},'d':3600}}".Replace('\'', '"').FromJsonStr<ItemType>(false)
            };
            ResourceMiningBoostType[] boostTypes = null;
            StaticItemsData itemsData = null;
            EditStatic(s =>
            {
                boostTypes = s.ResourceMiningBoostTypes;
                itemsData = s.ItemsData;
                s.ResourceMiningBoostTypes = new[]
                {
                    new ResourceMiningBoostType { BoostTypeId = BoostTypeId.ResourcesMoney, Percentage = 25, ItemId = 9631 },
                    new ResourceMiningBoostType { BoostTypeId = BoostTypeId.ResourcesUranium, Percentage = 25, ItemId = 9632 }
                };
                s.ItemsData = new StaticItemsData { Items = itemsData.Items.Concat(items).ToList() };
            });
            EditUser(u =>
            {
                u.Items.AddItem(9631, 2);
                u.Items.AddItem(9632);
            });
            try
            {
                var boost = OpenPopup<BoostContext>(AppViewModel.OverlayForms, PopupType.BoostPopup, new BoostContext.State(ResourceTypeId.Money));

                Assert.Equal(BoostContext.BoostFormat.Production, boost.BoostType.Value);
                Assert.Equal(BoostContext.BoostResource.Money, boost.ProductionType.Value);
                var item = Assert.Single(boost.Boosts);
                Assert.Equal("Credits boost", item.Name.Value);
                Assert.Equal(2, item.Count.Value);

                Assert.Equal(9631, (int)Newtonsoft.Json.Linq.JToken.Parse(Sent("ItemsManager.ActivateItem", item.OnUseItem).Body)["o"]["i"]);
            }
            finally
            {
                EditUser(u => u.RawGameData.ItemsData.Items.RemoveAll(i => i.Id == 9631 || i.Id == 9632));
                EditStatic(s =>
                {
                    s.ResourceMiningBoostTypes = boostTypes;
                    s.ItemsData = itemsData;
                });
            }
        }
    }
}
