/*
 * Drives a new user's HUD through the program's own clicks. One fact opens every form of the
 * bottom menu and buys a uranium mine from the building shop. A theory runs each entry of Jobs as
 * its own case. Each job takes the test instance so it can call the instance helpers OpenFormBy,
 * OpenPopupBy, OpenForm and Tap. It sets up what only the server would return, with
 * AllianceCalls.Answer or SetNextAnswer, before the click that asks for it. JobNames turns the
 * dictionary's keys into theory data, so adding an entry to Jobs adds a test case with no other
 * change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assembly_CSharp.Tests.Commands.Alliances;
using Assembly_CSharp.Tests.Session;
using Assets.Model.Base;
using Assets.Model.Base.Gameplay.Alliances.Data;
using Assets.Model.Base.Gameplay.Alliances.Notes;
using Assets.Model.Base.Gameplay.Common.SceneObjects;
using Assets.Model.Base.Gameplay.Locations.Notes;
using Assets.Model.Base.Gameplay.Map;
using Assets.Model.Base.Gameplay.Quests.Data;
using Assets.Model.Base.Gameplay.Stats;
using Assets.Model.Base.Gameplay.Users.Notes;
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Controls;
using Assets.ViewModel.Base.Controls.MainScene;
using Assets.ViewModel.Base.Forms.Artifacts;
using Assets.ViewModel.Base.Forms.Bank;
using Assets.ViewModel.Base.Forms.Bioreactor;
using Assets.ViewModel.Base.Forms.BlackMarket;
using Assets.ViewModel.Base.Forms.BuildingInfo;
using Assets.ViewModel.Base.Forms.BuildingShop;
using Assets.ViewModel.Base.Forms.Chat;
using Assets.ViewModel.Base.Forms.Clans;
using Assets.ViewModel.Base.Forms.CommandCenter;
using Assets.ViewModel.Base.Forms.DailyQuests;
using Assets.ViewModel.Base.Forms.Depository;
using Assets.ViewModel.Base.Forms.Emitters;
using Assets.ViewModel.Base.Forms.GlobalMapMenu;
using Assets.ViewModel.Base.Forms.GlobalMission;
using Assets.ViewModel.Base.Forms.Help;
using Assets.ViewModel.Base.Forms.Hero;
using Assets.ViewModel.Base.Forms.PromoQuests;
using Assets.ViewModel.Base.Forms.Quests;
using Assets.ViewModel.Base.Forms.Radar;
using Assets.ViewModel.Base.Forms.Rating;
using Assets.ViewModel.Base.Forms.ScientificCenter;
using Assets.ViewModel.Base.Forms.SelectAvatar;
using Assets.ViewModel.Base.Forms.Senate;
using Assets.ViewModel.Base.Forms.SendTroops;
using Assets.ViewModel.Base.Forms.Settings;
using Assets.ViewModel.Base.Forms.TradeGateway;
using Assets.ViewModel.Base.Forms.UnitInfo;
using Assets.ViewModel.Base.Forms.UnitShop;
using Assets.ViewModel.Base.Forms.UpgradableUnit;
using Assets.ViewModel.Base.Forms.Wonder;
using Assets.ViewModel.Base.Popups;
using Assets.Views.Base.Controls;
using Assets.Views.Base.Controls.MainScene.Navigation;
using Json;
using Newtonsoft.Json.Linq;
using Xunit;
using static Assembly_CSharp.Tests.Forms.FormSteps;

namespace Assembly_CSharp.Tests.Forms
{
    /// <summary>
    /// The HUD's bottom menu of a new user, signed in with the stand-in servers' own data.
    /// </summary>
    public class BottomMenuFormsTests : FormJobs
    {
        /// <summary>
        /// Looked up through SceneContext on every get rather than cached, so each job reads the
        /// scene's current bottom menu.
        /// </summary>
        private static BottomMenuContext Menu
        {
            get { return (BottomMenuContext)SceneContext<BottomMenuView>(); }
        }

        [Fact]
        public void ANewUsersBottomMenuOpensEachOfItsFormsAndItsShopBuildsAMine()
        {
            // The bottom menu and the building menu of the HUD, as the UI scene holds them.
            var menu = Menu;
            // The building menu is needed later, because saving a placed building goes through it
            // and not through the bottom menu.
            var buildingMenu = (BuildingMenuContext)SceneContext<BuildingMenuView>();
            OpenFormBy<RadarContext>(FormType.RadarForm, menu.OnShowRadarClick);
            OpenFormBy<RatingsContext>(FormType.RatingsForm, menu.OnShowRatingClick);
            var market = OpenFormBy<BlackMarketContext>(FormType.BlackMarketForm, menu.OnShowBlackMarketClick);
            // Only the first cell of the market's first row is checked, and it must have content.
            Assert.True(market.Items.Rows.First().First.HasContent.Value);
            OpenFormBy<DepositoryContext>(FormType.DepositoryForm, menu.OnShowDepositoryClick);
            OpenFormBy<ClanContext>(FormType.ClanForm, menu.OnShowClansClick);
            OpenFormBy<UnitShopContext>(FormType.UnitShopForm, menu.OnShowUnitShopClick);
            OpenFormBy<TechnologyFormContextTdr>(FormType.TechnologyFormTdr, menu.OnShowTechnologiesClick);
            OpenFormBy<CommandCenterContext>(FormType.CommandCenterForm, menu.OnShowCommandCenterClick);
            OpenFormBy<SettingsContext>(FormType.SettingsForm, menu.OnShowSettingsClick);
            OpenFormBy<ChatFormContext>(FormType.ChatForm, menu.OnShowChatClick);
            OpenFormBy<DailyQuestsContext>(FormType.DailyQuestsForm, menu.OnDailiesClick);
            OpenFormBy<QuestsContextTdr>(FormType.QuestForm, menu.OnQuestsClick);
            OpenFormBy<PromoQuestsContext>(FormType.PromoQuestsForm, menu.OnPromoQuestsClick);
            OpenFormBy<GlobalMissionContext>(FormType.GlobalMissionForm, menu.OnGlobalMissionsClick);

            // The shop's uranium mine, put on the sector's uranium ore and saved.
            var shop = OpenFormBy<BuildingShopContext>(FormType.BuildingShopForm, menu.OnShowBuildingShopClick);
            var mine = shop.ResourceBuildings.Single(b => b.BuildingTypeId.Value == 102);
            // Opening the mine's entry leads to its info form, whose action button places the
            // building for the building menu to save.
            var info = OpenFormBy<BuildingInfoContext>(FormType.BuildingInfoForm, mine.OnOpenCallback);
            SignedInSession.Run(info.BuildingInfo.UpgradeObject.OnActionClick);
            // The Buy request's body is parsed, and the bought object is read from its o.o field.
            var bought = JObject.Parse(Sent("Buy", buildingMenu.OnSaveBuildingClick).Body)["o"]["o"];
            // The check reads the t field of the object sent with Buy, not the shop entry's id of
            // 102.
            Assert.Equal(198, (int)bought["t"]);
        }

        /// <summary>
        /// The jobs that read the shipped static data's other tables, each as the program opens it
        /// for a new user, with what only the server or another player would give (a bank quest,
        /// a monster, a clan, a neighbour) given as the server gives it.
        /// </summary>
        private static readonly Dictionary<string, Action<BottomMenuFormsTests>> Jobs = new Dictionary<string, Action<BottomMenuFormsTests>>
        {
            ["bank and pack"] = t =>
            {
                // The header's resources bar, not the bottom menu, holds the bank button.
                var header = (HeaderResourcesContext)SceneContext<HeaderResourcesView>();
                var bank = t.OpenFormBy<BankContext>(FormType.BankFormTDR, header.OnBank);
                // The bank must offer exactly one simple product, crystals.1, which the pack below
                // then uses.
                Assert.Equal("crystals.1", bank.SimpleOffers.Single().ProductId);

                // A pack of the product with a chip, as a bank quest that the sign-in names.
                EditUser(u =>
                {
                    // Quest 8301 sells crystals.1 with one of item 2310 and uses FirstDeposit
                    // graphics. It is put into the user's quests together with an in-progress
                    // state, so the offer has a quest to show.
                    u.Quests.Update(new List<Quest> { new Quest { Id = 8301, PrototypeId = 8301, CategoryId = QuestCategoryId.BankDiscount, DepositDiscount = new QuestDepositDiscount { ProductId = "crystals.1", KindId = DiscountKindId.ItemsDiscount, GraphicsId = DiscountGraphicsId.FirstDeposit }, Bonuses = AllianceCalls.Json("{'.b':[{'i':2310,'c':1}]}").FromJsonStr<QuestBonuses>(false) } });
                    u.Quests.AddState(new QuestState { QuestId = 8301, PrototypeId = 8301, StateId = QuestStateId.InProgress, TimeStarted = DateTime.UtcNow });
                });
                t.OpenPopupBy<BankItemsPackPopupContext>(AppViewModel.Alerts, PopupType.BankItemsPackAggressivePopup, () =>
                {
                    // Init takes the quest id and TryShow gets a read-only user, the same pair of
                    // calls that opens the aggressive offer in BankPopupsTests.
                    AppModel.IapManager.Init(8301);
                    using (var user = AppModel.ReadUser())
                    {
                        AppModel.IapManager.TryShow(user);
                    }
                });
            },
            ["monster strike"] = t =>
            {
                // The note's time is formatted with the round-trip "o" pattern from the current
                // UTC time. Execute must report success before the popup reads the note of id
                // 9501.
                AllianceCalls.Answer("GetLocationNotes", "[{'i':9501,'m':{'x':101,'y':101},'.m':{'t':1,'s':1,'hp':100,'f':'" + DateTime.UtcNow.ToString("o") + "'}}]");
                Assert.True(SignedInSession.Execute(() => new GetLocationNotesCmd(new List<long> { 9501 })));
                // The hero at level 2, as experience brings it.
                EditUser(u => u.Hero.ChangeExperience(100, u.EntityEffects));
                var monster = t.OpenPopup<MonsterInteractionPopupContext>(AppViewModel.Popups, PopupType.MonsterInteractionPopup, new MonsterInteractionPopupContext.State { Id = 9501 });
                Assert.Equal(2, monster.HeroLevel.Value);
                // The reply is set before Sent makes the click, so the strike's SendUnit request
                // gets null back.
                SignedInSession.SetNextAnswer("SendUnit", "null");
                Sent("SendUnit", monster.MakeSingleStrike);
            },
            ["clan"] = t =>
            {
                // The search answer's filter is written as the numeric value of
                // AllianceSearchItemFilter.Alliances. VisitAlliance answers the request that the
                // clan details form makes.
                AllianceCalls.Answer("Alliance.FindAppropriateAlliances", "{'a':[{'i':78,'r':2,'.f':" + (int)AllianceSearchItemFilter.Alliances + "}],'n':[{'i':78,'a':'Bears','f':'bg:1,img:2,col:3','m':10,'l':50,'c':[0]}]}");
                AllianceCalls.Answer("VisitAlliance", "{'i':78,'n':'Bears','v':1,'d':{'a':{'e':''},'m':{'m':[]},'t':{'t':[]}}}");
                var clans = t.OpenFormBy<ClanContext>(FormType.ClanForm, Menu.OnShowClansClick);
                // The recommended clans come from the answered search, so the session is stepped
                // until the list is no longer empty.
                SignedInSession.StepUntil(() => clans.Recommendations.Clans.Count > 0, "the recommended clans");
                var clan = t.OpenFormBy<ClanDescriptionFormContext>(FormType.ClanDescriptionForm, clans.Recommendations.Clans[0].OpenClanDetails);
                // The visited clan's details must give exactly one achievement.
                Assert.Single(clan.Achievements);
            },
            ["forge recipes"] = t =>
            {
                var forge = t.OpenForm<ForgeFormContext>(FormType.ForgeForm, new ForgeFormContext.State { TabToOpen = ForgeFormContext.Tab.Recipes });
                // A refresh runs before the recipes tab is read, and that tab must then hold a
                // single recipe whose details button opens the recipes form.
                SignedInSession.Run(() => AppViewModel.RefreshQueue.Refresh());
                var recipes = t.OpenFormBy<RecipesFormContext>(FormType.RecipesForm, forge.RecipesTab.RecipesList.Single().OnDetailsClick);
                Assert.Single(recipes.RecipesItems);
            },
            ["artifact popup"] = t =>
            {
                // A lens in the arsenal's first storage slot, as a battle's trophy comes.
                EditUser(u =>
                {
                    // Artifact 1 of type 3001 is stored under key 1, and its id is put in layout
                    // slot 16, the slot that the arsenal click then opens.
                    u.RawGameData.ArtifactData.Artifacts[1] = AllianceCalls.Json("{'i':1,'t':3001,'c':{'l':1},'a':{'s':2,'d':7}}").FromJsonStr<SceneObject>(false);
                    u.RawGameData.ArtifactData.ArtifactsLayout[16] = 1;
                });
                // The arsenal is reached by tapping the building given by Building(139), not
                // through a menu button.
                var arsenal = t.Tap<ArtifactsContext>(Building(139), FormType.ArtifactsForm);
                t.OpenPopupBy<ArtifactNavigationContext>(AppViewModel.OverlayForms, PopupType.ArtifactNavigationPopup, () => arsenal.OnSlotClicked(16));
            },
            ["send resources"] = t =>
            {
                // The target's note, with its map position, must exist before the form is opened
                // with its user id.
                SignedInSession.Run(() => AppModel.UserNotes.Update(new UserNote { Id = 880066, MapPos = new MapPos(102, 104) }));
                var send = t.OpenForm<SendResourcesFormContext>(FormType.SendResourcesForm, new SendResourcesFormContext.State { TargetUserId = 880066 });
                // Click reaches the form's OnMoneyClick handler by name. Money is chosen before
                // the amount of 100 is set.
                SignedInSession.Run(Click(send, "OnMoneyClick"));
                SignedInSession.Run(() => send.InputSelector.Set(100));
                // The null reply is set before Sent, so the SendResources click gets it back.
                SignedInSession.SetNextAnswer("SendUnit", "null");
                Sent("SendUnit", send.SendResources);
            },
            ["scouting"] = t =>
            {
                // Scouts, as the unit shop trains them.
                var shop = t.OpenForm<UnitShopContext>(FormType.UnitShopForm, new UnitShopContext.State { TabToOpen = UnitShopContext.Tab.Armoured });
                // Unit type 6 in the armoured tab opens its buying form. Setting one unit and
                // clicking buy sends Buy.
                var buying = t.OpenFormBy<UnitInfoContext>(FormType.UnitBuyingForm, shop.Armoured.Collection.Single(u => u.TypeId.Value == 6).OnOpenCallback);
                Sent("Buy", () =>
                {
                    buying.DefaultContext.InputSelectorValue.Set(1);
                    buying.DefaultContext.OnBuyClick();
                });
                // The session is stepped until the factory has no orders left in the user's data,
                // so the scout exists before it is sent.
                SignedInSession.StepUntil(() => AllianceCalls.ReadHere(user => user.Troops.Factory.OrdersCount) == 0, "the scouts' training");
                SignedInSession.Run(() => AppModel.UserNotes.Update(new UserNote { Id = 880077, Level = 1, UserName = "Scout target", MapPos = new MapPos(103, 105) }));
                // The sector menu gets the note just added, read inside the session by its id of
                // 880077.
                var menu = t.OpenPopup<GlobalMapSectorMenuContext>(AppViewModel.Popups, PopupType.GlobalMapSectorMenuPopup, SignedInSession.Run(() => AppModel.UserNotes[880077]));
                var send = t.OpenFormBy<SendTroopsContext>(FormType.SendTroopsForm, menu.OnIntelligence);
                SignedInSession.SetNextAnswer("SendUnit", "null");
                Sent("SendUnit", () =>
                {
                    // OnReconCheck runs before OnSendTroopsClick, inside the same Sent call that
                    // waits for SendUnit.
                    send.OnReconCheck();
                    send.OnSendTroopsClick();
                });
            },
            ["bioreactor units"] = t =>
            {
                var bioreactor = t.Tap<BioreactorContext>(Building(149), FormType.BioreactorForm);
                // The units tab is chosen and the queue refreshed before the units are read. Two
                // units are expected, and the second one's button opens the upgrade form.
                SignedInSession.Run(() => bioreactor.TabIndex.Set((int)BioreactorContext.Tab.UnitTab));
                SignedInSession.Run(() => AppViewModel.RefreshQueue.Refresh());
                Assert.Equal(2, bioreactor.UpgradableUnitTabContext.Units.Count);
                t.OpenFormBy<UpgradableUnitUpgradeFormContext>(FormType.UpgradableUnitUpgradeForm, bioreactor.UpgradableUnitTabContext.Units[1].OnBtnClick);
            },
            ["bioreactor conversions"] = t =>
            {
                // Unlike BioreactorFormsTests, this job reads the conversion data the game ships
                // with, which must give at least one production.
                var bioreactor = t.Tap<BioreactorContext>(Building(149), FormType.BioreactorForm);
                Assert.NotEmpty(bioreactor.BioplasmProductionTab.ProductionTypes);
                t.OpenFormBy<BioreactorImmediateContext>(FormType.BioreactorImmediateForm, bioreactor.BioplasmProductionTab.OnImmediateClick);
            },
            ["trading drawings"] = t =>
            {
                var gateway = t.Tap<TradeGatewayContext>(Building(124), FormType.TradeGatewayForm);
                // After switching to the technologies tab and refreshing, choosing item 1 of the
                // alien technology selector must show Tactics as its current value.
                SignedInSession.Run(() => gateway.TabIndex.Set((int)TradeGatewayContext.Tab.Technologies));
                SignedInSession.Run(() => AppViewModel.RefreshQueue.Refresh());
                var drawings = gateway.DrawingsTab.DrawingsSelection;
                SignedInSession.Run(() => drawings.AlienTechnology.OnSelectItem(1));
                Assert.Equal("Tactics", drawings.AlienTechnology.CurrValue.Value);
            },
            ["tower antigen"] = t =>
            {
                AllianceCalls.Answer("GetOwnLocations", "{'l':[{'i':7302,'g':{'n':'South tower','td':{'l':1,'a':50,'r':{'m':0}}}}],'u':[]}");
                // NeedToGoBack is set in the state. The form reads location 7302 from the answered
                // GetOwnLocations reply and is stepped until it shows 50/100.
                var tower = t.OpenForm<EmitterInfoContext>(FormType.EmitterInfoForm, new EmitterInfoContext.State { LocationId = 7302, NeedToGoBack = true });
                SignedInSession.StepUntil(() => tower.Info.AntigenCountString.Value == "50/100", "the tower's antigen");
            },
            ["avatar popup"] = t =>
            {
                // The senate is opened through the building given by Building(100), and its sector
                // tab's avatar button opens the popup.
                var senate = t.Tap<SenateContext>(Building(100), FormType.SenateForm);
                t.OpenPopupBy<SelectAvatarContext>(AppViewModel.OverlayForms, PopupType.SelectAvatarPopup, senate.SectorInfoTab.OnSelectAvatar);
            },
            ["help form"] = t =>
            {
                var settings = t.OpenFormBy<SettingsContext>(FormType.SettingsForm, Menu.OnShowSettingsClick);
                var help = t.OpenFormBy<HelpContext>(FormType.HelpForm, settings.OnHelpClicked);
                // The help form is reached from the settings form and must list at least one item.
                Assert.NotEmpty(help.Items);
            },
            ["wonder form"] = t =>
            {
                // A wonder that the king's alliance holds, with its bonus applied.
                SignedInSession.Run(() => AppModel.AllianceNotes.Update(AllianceCalls.Json("{'i':8290,'a':'Herons','f':'1_2_3','o':8990,'.k':true,'.wb':1}").FromJsonStr<AllianceNote>(false)));
                // The location's c field names alliance note 8290, the one added just above.
                AllianceCalls.Answer("GetLocationNotes", "[{'i':7090,'a':'Spire','m':{'x':50,'y':50},'c':8290,'.w':{'st':0}}]");
                Assert.True(SignedInSession.Execute(() => new GetLocationNotesCmd(new List<long> { 7090 })));
                var menu = t.OpenPopup<GlobalMapWonderMenuContext>(AppViewModel.Popups, PopupType.GlobalMapWonderMenuPopup, SignedInSession.Run(() => AppModel.LocationNotes[7090]));
                // The alliance note's wonder bonus must read Rally in the king's data of the menu.
                Assert.Equal("Rally", menu.KingData.AllianceWonderBonus.Value);
                // The leader's note is answered before the tower form asks for it, and the form is
                // stepped until the name Heron King shows.
                AllianceCalls.Answer("GetUserNotes", "{'z':[{'i':8990,'n':'Heron King'}]}");
                var wonder = t.OpenFormBy<WonderInfoContext>(FormType.WonderInfoForm, menu.OpenTower);
                SignedInSession.StepUntil(() => wonder.InfoTab.OwnerAllianceLeader.Value == "Heron King", "the holder's leader");
            },
        };

        public static IEnumerable<object[]> JobNames
        {
            // Wraps each key of Jobs in a one-element array, which gives one theory row per job.
            get { return Jobs.Keys.Select(job => new object[] { job }); }
        }

        [Theory]
        [MemberData(nameof(JobNames))]
        public void EachJobOfTheShippedDataOpensWithNoExceptionReported(string job)
        {
            // Runs the named job on this instance, so it uses this test's helpers and cleanup.
            Jobs[job](this);
        }
    }
}
