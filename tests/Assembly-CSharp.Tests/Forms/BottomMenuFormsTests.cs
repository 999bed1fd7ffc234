using System.Linq;
using Assembly_CSharp.Tests.Session;
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Controls.MainScene;
using Assets.ViewModel.Base.Forms.BlackMarket;
using Assets.ViewModel.Base.Forms.BuildingInfo;
using Assets.ViewModel.Base.Forms.BuildingShop;
using Assets.ViewModel.Base.Forms.Chat;
using Assets.ViewModel.Base.Forms.Clans;
using Assets.ViewModel.Base.Forms.CommandCenter;
using Assets.ViewModel.Base.Forms.DailyQuests;
using Assets.ViewModel.Base.Forms.Depository;
using Assets.ViewModel.Base.Forms.GlobalMission;
using Assets.ViewModel.Base.Forms.PromoQuests;
using Assets.ViewModel.Base.Forms.Quests;
using Assets.ViewModel.Base.Forms.Radar;
using Assets.ViewModel.Base.Forms.Rating;
using Assets.ViewModel.Base.Forms.ScientificCenter;
using Assets.ViewModel.Base.Forms.Settings;
using Assets.ViewModel.Base.Forms.UnitShop;
using Assets.Views.Base.Controls.MainScene.Navigation;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Assembly_CSharp.Tests.Forms
{
    /// <summary>
    /// The HUD's bottom menu of a new user, signed in with the stand-in servers' own data.
    /// </summary>
    public class BottomMenuFormsTests : FormJobs
    {
        [Fact]
        public void ANewUsersBottomMenuOpensEachOfItsFormsAndItsShopBuildsAMine()
        {
            // The bottom menu and the building menu of the HUD, as the UI scene holds them.
            var menu = (BottomMenuContext)FormSteps.SceneContext<BottomMenuView>();
            var buildingMenu = (BuildingMenuContext)FormSteps.SceneContext<BuildingMenuView>();
            OpenFormBy<RadarContext>(FormType.RadarForm, menu.OnShowRadarClick);
            OpenFormBy<RatingsContext>(FormType.RatingsForm, menu.OnShowRatingClick);
            OpenFormBy<BlackMarketContext>(FormType.BlackMarketForm, menu.OnShowBlackMarketClick);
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
            var info = OpenFormBy<BuildingInfoContext>(FormType.BuildingInfoForm, mine.OnOpenCallback);
            SignedInSession.Run(info.BuildingInfo.UpgradeObject.OnActionClick);
            var bought = JObject.Parse(FormSteps.Sent("Buy", buildingMenu.OnSaveBuildingClick).Body)["o"]["o"];
            Assert.Equal(198, (int)bought["t"]);
        }
    }
}
