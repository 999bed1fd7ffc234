/*
 * Replaces the static items data with a one-item catalogue and gives the user three copies of that
 * item. It then opens the item's info popup as the depository would and presses the use and sell
 * buttons. The sale is checked on both sides: the request names the item, and after a canned
 * answer the user's count falls to two and the money rises by 40. The finally block restores the
 * static data and removes the added copies.
 */
using Assembly_CSharp.Tests.Session;
using Assets.Model.Base;
using Assets.Model.Base.Gameplay.Items;
using Assets.Model.Base.Gameplay.Items.Data;
using Assets.Model.Base.Gameplay.Static.Data;
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Forms.Depository;
using Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Assembly_CSharp.Tests.Forms
{
    /// <summary>
    /// The popup of an item of the depository, on a static med kit that sells for 40 credits of
    /// which the user has 3.
    /// </summary>
    public class DepositoryPopupsTests : FormJobs
    {
        private const int MedKit = 9702;

        [Fact]
        public void ASellableItemsInfoOffersItsSalePriceAndUseAndSellsOneCopy()
        {
            StaticItemsData kept = null;
            EditStatic(s =>
            {
                kept = s.ItemsData;
                // Single quotes are swapped for double quotes before parsing, which keeps the JSON
                // readable inside a C# string.
                s.ItemsData = "{'i':[{'i':9702,'v':1,'g':{'n':{'c':'Med kit'}},'s':{'sp':{'m':40}}}]}".Replace('\'', '"').FromJsonStr<StaticItemsData>(false);
            });
            EditUser(u => u.RawGameData.ItemsData.AddItem(new ItemObject(MedKit, 3)));
            try
            {
                // Read before the sale, so the last check compares against whatever the user held
                // at the start.
                var money = ReadUser(u => u.Resources.Raw.Money);
                var used = false;
                // The state ItemContext opens a sellable item's info with, from the depository.
                var info = OpenPopup<InfoPopupContext>(AppViewModel.OverlayForms, PopupType.InfoPopup, new InfoPopupContext.State
                {
                    Kind = InfoPopupContext.Kind.Item, ItemId = MedKit, UseAction = () => used = true, IsOpenedFromDepository = true
                });

                Assert.Equal("Med kit", info.Name.Value);
                Assert.True(info.CanBeSold.Value);
                Assert.True(info.CanBeUsed.Value);
                Assert.Equal(40, info.SellPrice.Resources.Money);
                SignedInSession.Run(info.UseItem);
                Assert.True(used);

                // The answer has to be queued before the sell call, because the reply to that call
                // is taken from it.
                SignedInSession.SetNextAnswer("ItemsManager.SellItem", "{'m':40}");
                var sent = JObject.Parse(FormSteps.Sent("ItemsManager.SellItem", info.SellItem).Body)["o"];

                Assert.Equal(MedKit, (int)sent["i"]);
                // Polled instead of asserted at once, since the count changes only once the answer
                // is processed on a later step.
                SignedInSession.StepUntil(() =>
                {
                    using (var user = AppModel.ReadUser())
                    {
                        return user.Items.GetItemsCount(MedKit) == 2;
                    }
                }, "the copy to be sold");
                Assert.Equal(money + 40, ReadUser(u => u.Resources.Raw.Money));
            }
            finally
            {
                EditUser(u => u.RawGameData.ItemsData.Items.RemoveAll(i => i.Id == MedKit));
                EditStatic(s => s.ItemsData = kept);
            }
        }
    }
}
