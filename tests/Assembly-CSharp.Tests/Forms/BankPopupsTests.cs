/*
 * Checks the bank items-pack popups for quest 8301: the details popup opened from a bank tile, and
 * the aggressive offer that IapManager shows once Init has named the quest. OpenPackQuest replaces
 * the payment products, the static items and the quest data with small sets, saving each old value
 * in a field. It then gives the user the quest as in progress. Dispose restores everything only
 * when _state was set. It removes the quest state only while the quest is still open, because the
 * first test removes that state itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assembly_CSharp.Tests.Session;
using Assets.Model.Base.Gameplay.Payments;
using Assets.Model.Base;
using Assets.Model.Base.Gameplay.Items.Data;
using Assets.Model.Base.Gameplay.Quests;
using Assets.Model.Base.Gameplay.Quests.Data;
using Assets.Model.Base.Gameplay.Static.Data;
using Assets.Model.Base.Gameplay.Stats;
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Forms.Bank;
using Json;
using Xunit;
using static Assembly_CSharp.Tests.Forms.FormSteps;

namespace Assembly_CSharp.Tests.Forms
{
    /// <summary>
    /// The popups of a bank quest's items pack: its details from the bank's tile, and the offer
    /// shown once after the sign-in named it.
    /// </summary>
    public class BankPopupsTests : FormJobs
    {
        /// <summary>
        /// Used as both the quest's id and its prototype id, in the quest and in its state.
        /// </summary>
        private const int QuestId = 8301;

        private List<IapProduct> _products;
        private StaticItemsData _items;
        private StaticQuestData _questData;
        /// <summary>
        /// Set last in OpenPackQuest. Dispose reads null here as a sign that nothing was replaced.
        /// </summary>
        private QuestState _state;

        /// <summary>
        /// A product of 500 crystals, and quest 8301 selling it with two shields, 120 crystals
        /// as an item and 30 as resources.
        /// </summary>
        private void OpenPackQuest(DiscountGraphicsId graphics)
        {
            SignedInSession.Run(() =>
            {
                _products = AppModel.Payments.Products;
                // The JSON is written with single quotes, which are turned into double quotes
                // before FromJsonStr parses it. Only this one product is left in the list.
                AppModel.Payments.Products = new List<IapProduct> { "{'i':'pack.2','g':500,'a':9.99,'p':2}".Replace('\'', '"').FromJsonStr<IapProduct>(false) };
            });
            EditStatic(s =>
            {
                _items = s.ItemsData;
                _questData = s.QuestData;
                // A new StaticItemsData is built from a concatenated copy, so the saved _items
                // object keeps its old list for Dispose to put back.
                s.ItemsData = new StaticItemsData
                {
                    Items = _items.Items.Concat(new[]
                    {
                        "{'i':9641,'v':17,'g':{'n':{'c':'Shield'}}}".Replace('\'', '"').FromJsonStr<ItemType>(false),
                        "{'i':9642,'v':1,'r':{'g':120}}".Replace('\'', '"').FromJsonStr<ItemType>(false)
                    }).ToList()
                };
                // The quest data is replaced whole and keeps only the high-priority picture. The
                // offer test expects that picture as its crystal icon.
                s.QuestData = new StaticQuestData { AggressiveOfferPictureByPriority = new Dictionary<int, string> { { (int)AggresiveOfferPriority.High, "offer_high" } } };
            });
            var quest = new Quest
            {
                Id = QuestId,
                PrototypeId = QuestId,
                CategoryId = QuestCategoryId.BankDiscount,
                DepositDiscount = new QuestDepositDiscount { ProductId = "pack.2", KindId = DiscountKindId.ItemsDiscount, GraphicsId = graphics },
                Bonuses = "{'.b':[{'i':9641,'c':2},{'i':9642,'c':1}],'r':{'g':30}}".Replace('\'', '"').FromJsonStr<QuestBonuses>(false)
            };
            _state = new QuestState { QuestId = QuestId, PrototypeId = QuestId, StateId = QuestStateId.InProgress, TimeStarted = DateTime.UtcNow };
            EditUser(u =>
            {
                u.Quests.Update(new List<Quest> { quest });
                u.Quests.AddState(_state);
            });
        }

        public override void Dispose()
        {
            base.Dispose();
            if (_state == null)
            {
                return;
            }
            EditUser(u =>
            {
                if (u.Quests.IsOpened(QuestId))
                {
                    u.Quests.RemoveState(_state);
                }
            });
            EditStatic(s =>
            {
                s.ItemsData = _items;
                s.QuestData = _questData;
            });
            SignedInSession.Run(() => AppModel.Payments.Products = _products);
        }

        [Fact]
        public void ThePackDetailsAddTheCrystalBonusesToTheProductsAndCloseWhenTheQuestEnds()
        {
            // Treasure graphics here, against FirstDeposit in the offer test, so both graphics
            // cases open a popup.
            OpenPackQuest(DiscountGraphicsId.Treasure);

            var details = OpenPopupBy<BankItemsPackPopupContext>(AppViewModel.Alerts, PopupType.BankItemsPackPopup, () =>
            {
                var tile = new BankItemsPackContext();
                using (var user = AppModel.ReadUser())
                {
                    // Set must return true before OnDetailsClick can be expected to open the
                    // details popup.
                    Assert.True(tile.Set(user, QuestId, true));
                }
                tile.OnDetailsClick();
            });

            // Worked example: the product's 500 crystals plus a delta of 150 (120 from item 9642
            // and 30 from the quest's resources) give 650.
            Assert.Equal(500, details.BankItem.OldAmount.Value);
            Assert.Equal(150, details.BankItem.DeltaAmount.Value);
            Assert.Equal(650, details.BankItem.NewAmount.Value);
            // Item 9642 is folded into the crystal amounts, so only the shield remains as an item
            // row, with its count of 2.
            var shield = Assert.Single(details.BankItem.Items);
            Assert.Equal(2, shield.ItemsCount.Value);

            // Removing the state ends the quest. The session is then stepped until another popup
            // type is on top of the alerts.
            EditUser(u => u.Quests.RemoveState(_state));
            SignedInSession.StepUntil(() => AppViewModel.Alerts.OpenedPopupType != PopupType.BankItemsPackPopup, "the details to close");
        }

        [Fact]
        public void TheOfferNamedAtSignInShowsItsFirstDepositPictureAtHighPriority()
        {
            OpenPackQuest(DiscountGraphicsId.FirstDeposit);

            var offer = OpenPopupBy<BankItemsPackPopupContext>(AppViewModel.Alerts, PopupType.BankItemsPackAggressivePopup, () =>
            {
                // Init takes the quest id as the sign-in would name it. TryShow then gets a
                // read-only user to decide whether to show the offer.
                AppModel.IapManager.Init(QuestId);
                using (var user = AppModel.ReadUser())
                {
                    AppModel.IapManager.TryShow(user);
                }
            });

            Assert.Equal((int)DiscountGraphicsId.FirstDeposit, offer.BankItem.GraphicsType.Value);
            // The icon comes from the picture stored under AggresiveOfferPriority.High in
            // OpenPackQuest.
            Assert.Equal("offer_high", offer.BankItem.UrlCrystalIcon.Value);
            // Same 500 plus 150 total as the details test, so the aggressive popup counts the
            // bonuses the same way.
            Assert.Equal(650, offer.BankItem.NewAmount.Value);
        }
    }
}
