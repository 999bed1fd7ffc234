using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Assembly_CSharp.Tests.Session;
using Assets.Model.Base;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Users.Data;
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Controls.MainScene.Sector;
using Assets.ViewModel.Base.Controls.MainScene.Sector.Buildings;
using Assets.ViewModel.Base.Controls.NotificationPopup;
using Assets.ViewModel.Base.Forms.BuildingInfo;
using Assets.ViewModel.Base.Forms.BuildingShop;
using Assets.Views.Base.Common.Binding.Core;
using Assets.Views.Base.Controls.MainScene.Navigation;
using Assets.Views.Base.Controls.MainScene.Notification;
using Assets.Views.Base.Controls.MainScene.Sector;
using Assets.Views.Base.Controls.MainScene.Sector.Building;
using Assets.Views.Base.GlobalMap;
using Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;
using static Assembly_CSharp.Tests.Forms.FormSteps;

namespace Assembly_CSharp.Tests.Forms
{
    /// <summary>
    /// The HUD's controls as the scenes that the program loads hold them, pressed with no view
    /// made by the test.
    /// </summary>
    public class SceneViewsTests : FormJobs
    {
        private const int Mine = 9501;

        [Fact]
        public void TheMapOpenedFromTheBottomMenuAsksTheServerForItsRectAndListsALocationOfTheAnswer()
        {
            var press = Click(SceneContext<BottomMenuView>(), "OnGoToMapClick");
            var before = SignedInSession.LastCall("GetMap");
            var mark = ConsoleLog.Instance.Count;
            SignedInSession.SetNextAnswer("GetMap", "{\"l\":[{\"i\":7040,\"a\":\"Quarry\",\"m\":{\"x\":101,\"y\":102},\"n\":{\"t\":1}}]}");

            // Frames are stepped in the same run, as the session counts a program off the sector
            // as down and starts it anew.
            var switched = false;
            var listed = SignedInSession.Run(() =>
            {
                press();
                // The loaded map scene comes up at once, with the global map enabled.
                switched = AppViewModel.CurrentScene == SceneId.Map && AppViewModel.SceneManager.MapSceneContext.GlobalMap.Enabled;
                return Stepped(() => UnityEngine.Object.FindObjectOfType<GlobalMapMinesLayer>()?.FindView(l => l.NoteId == 7040) != null);
            });

            Assert.True(switched);
            var sent = SignedInSession.LastCall("GetMap");
            Assert.NotSame(before, sent);
            Assert.NotEmpty(JObject.Parse(sent.Body)["b"]);
            Assert.True(listed);
            AssertNoReportedException(mark);
        }

        [Fact]
        public void TheMapsSwitchAsksForTheTowersMapsRectListsATowerHeldByAnAllianceAndSwitchesBack()
        {
            var press = Click(SceneContext<BottomMenuView>(), "OnGoToMapClick");
            var home = ReadUser(u => u.MapPos);
            var normal = SignedInSession.LastCall("GetMap");
            var before = SignedInSession.LastCall("GetTowersMap");
            var mark = ConsoleLog.Instance.Count;
            SignedInSession.SetNextAnswer("GetTowersMap", "{\"l\":[" + Tower(7050, home.X, home.Y, 77) + "],\"a\":[{\"i\":77,\"a\":\"Clan\",\"f\":\"bg:1,img:1,col:1\"}]}");

            bool listed = false, back = false;
            SignedInSession.Run(() =>
            {
                press();
                var view = UnityEngine.Object.FindObjectOfType<GlobalMapViewTdr>();
                var toggle = Click(view.Context, "OnSwitchModeClick");
                SwitchAfter(view, normal);
                listed = Stepped(() => view.EmittersX3.FindView(p => p.NoteId == 7050) != null && view.Context.TowerLocationsArea.Contexts.Any(a => a.LocationNote.Id == 7050));
                toggle();
                back = view.ChunksController.gameObject.activeInHierarchy && !view.EmitterTilesController.gameObject.activeInHierarchy;
            });

            var sent = SignedInSession.LastCall("GetTowersMap");
            Assert.NotSame(before, sent);
            Assert.NotEmpty(JObject.Parse(sent.Body)["b"]);
            Assert.True(listed);
            Assert.True(back);
            AssertNoReportedException(mark);
        }

        [Fact]
        public void TheTowersMapPaintsACellForEachAreaInItsAlliancesColourAnewForEachAnswer()
        {
            var press = Click(SceneContext<BottomMenuView>(), "OnGoToMapClick");
            var normal = SignedInSession.LastCall("GetMap");
            var mark = ConsoleLog.Instance.Count;
            SignedInSession.SetNextAnswer("GetTowersMap", "{\"l\":[" + Tower(6301, 99, 98, 7702) + "," + Tower(6303, 900, -800, 7703) + "]}");
            SignedInSession.SetNextAnswer("GetTowersMap", "{\"l\":[" + Tower(6305, 4500, 500, 7703) + "," + Tower(6307, 5500, -300, 7702) + "]}");

            bool painted = false, repainted = false;
            var cells = 0;
            SignedInSession.Run(() =>
            {
                press();
                var view = UnityEngine.Object.FindObjectOfType<GlobalMapViewTdr>();
                SwitchAfter(view, normal);
                var mesh = view.TowerLocationsArea.Map.GetComponent<MeshFilter>().mesh;
                var colors = view.TowerLocationsArea.AllianceColors.Colors;
                // A cell is the hexagon's centre and six corners, all in its colour.
                Func<int[], bool> painting = allies => mesh.colors.Where((c, i) => i % 7 == 0 && c.a > 0).SequenceEqual(allies.Select(a => colors[a % colors.Count]));
                painted = Stepped(() => painting(new[] { 7702, 7703 }));
                cells = mesh.vertices.Length / 7;
                // The map's position input moves the towers map to 5000:0, on blocks it has not
                // asked for yet.
                var input = view.Context.MapPosInputContext;
                foreach (var digit in "5000")
                {
                    Click(input, "OnClick" + digit)();
                }
                input.OnApply();
                repainted = Stepped(() => painting(new[] { 7703, 7702 }));
            });

            Assert.True(painted);
            // The towers lie 9 cells of the towers map apart across and 8 down.
            Assert.Equal(10 * 9, cells);
            Assert.True(repainted);
            AssertNoReportedException(mark);
        }

        [Fact]
        public void MoreNoticesThanTheHudShowsAtOnceAreAllShownInTurn()
        {
            var last = SignedInSession.Run(() =>
            {
                var count = UnityEngine.Object.FindObjectOfType<NotificationView>().NotificationCount + 1;
                for (var i = 1; i <= count; i++)
                {
                    AppModel.Notifications.PushLocalizedNotification("Notice " + i, default(NotificationGroupId));
                }
                return "Notice " + count;
            });

            // Each notice rises and fades, and its object goes back to the view's pool for the next.
            SignedInSession.StepUntil(() => UnityEngine.Object.FindObjectOfType<NotificationView>().GetComponentsInChildren<NguiItemDataContext>().Any(n => n.Context is NotificationContext c && c.Text.Value == last), "the last notice to be shown");
        }

        [Fact]
        public void ABuildingFromTheShopIsPlacedOnTheSectorsGridAndBought()
        {
            // A resource building of two by two cells that the user's shop offers.
            EditStatic(s =>
            {
                if (!s.SceneObjectTypes.Exists(t => t.Id == Mine))
                {
                    s.SceneObjectTypes.Add("{\"i\":9501,\"n\":{\"c\":\"Mine\"},\"gi\":{\"li\":{\"1\":{\"u\":\"mine\"}},\"sx\":2,\"sy\":2},\"bi\":{\"g\":3,\"lc\":[{}]},\"si\":{\"ro\":[],\"l\":1,\"lc\":[{\"p\":{\"m\":50},\"c\":60}]}}".FromJsonStr<SceneObjectType>(false));
                }
            });
            EditUser(u => u.Buying.TryAddToShopTabs(StaticData.GetObjectType(Mine)));
            var shop = OpenForm<BuildingShopContext>(FormType.BuildingShopForm);
            var info = OpenFormBy<BuildingInfoContext>(FormType.BuildingInfoForm, shop.ResourceBuildings.Single(b => b.BuildingTypeId.Value == Mine).OnOpenCallback);

            SignedInSession.Run(info.BuildingInfo.UpgradeObject.OnActionClick);
            var bought = JObject.Parse(Sent("Buy", Click(SceneContext<BuildingMenuView>(), "OnSaveBuildingClick")).Body)["o"]["o"];

            // The sector's first free place: the grid's middle cell, one step up.
            Assert.Equal(Mine, (int)bought["t"]);
            Assert.Equal(146, (int)bought["gi"]["x"]);
            Assert.Equal(147, (int)bought["gi"]["y"]);
        }

        [Fact]
        public void ABuildingMovedPastTheEdgeOfTheSectorsGridCannotBeSaved()
        {
            EditStatic(s =>
            {
                if (!s.SceneObjectTypes.Exists(t => t.Id == Mine))
                {
                    s.SceneObjectTypes.Add("{\"i\":9501,\"n\":{\"c\":\"Mine\"},\"gi\":{\"li\":{\"1\":{\"u\":\"mine\"}},\"sx\":2,\"sy\":2},\"bi\":{\"g\":3,\"lc\":[{}]},\"si\":{\"ro\":[],\"l\":1,\"lc\":[{\"p\":{\"m\":50},\"c\":60}]}}".FromJsonStr<SceneObjectType>(false));
                }
            });

            bool fits = true, savable = true;
            SignedInSession.Run(() =>
            {
                var sector = AppViewModel.SceneManager.MainSceneContext.Sector;
                sector.CreateNewBuilding(Mine);
                // The grid's last column of 294: the mine's second column lies past the grid.
                var building = sector.ActiveBuildingContext.Context.Value;
                building.Building.Value.TemporaryPosition = new SectorBuildingPos(293, 147);
                sector.MoveBuilding(-1);
                fits = building.FitsPassability.Value;
                savable = sector.SectorCanBeSaved.Value;
                sector.CancelSectorEditing();
            });

            Assert.False(fits);
            Assert.False(savable);
        }

        [Fact]
        public void ABuildingThatLeavesTheSectorInTheFrameItCameLeavesTheOtherBuildingsShown()
        {
            Func<int> shown = () => UnityEngine.Object.FindObjectOfType<SectorBinding>().BuildingsContainer.GetComponentsInChildren<SectorBuildingView>().Length;
            var before = SignedInSession.Run(shown);

            // Its view is still to be made on a later frame when it leaves.
            SignedInSession.Run(() =>
            {
                var buildings = AppViewModel.SceneManager.MainSceneContext.Sector.Buildings;
                var storage = new SectorBuildingContext();
                storage.Set(109, new SectorBuildingPos(18, 10));
                buildings.Add(storage);
                buildings.Remove(buildings.Count - 1);
            });
            SignedInSession.StepFrames(3);

            Assert.Equal(before, SignedInSession.Run(shown));
        }

        /// <summary>
        /// A tower of the towers map's answer, held by the alliance.
        /// </summary>
        private static string Tower(int id, int x, int y, int alliance)
        {
            return "{\"i\":" + id + ",\"m\":{\"x\":" + x + ",\"y\":" + y + "},\"c\":" + alliance + ",\"t\":{}}";
        }

        /// <summary>
        /// Switches the map to the towers map in the run that called it, once the normal map's
        /// request after the given one has ended: the map sends one request at a time.
        /// </summary>
        private static void SwitchAfter(GlobalMapViewTdr view, Servers.Call normal)
        {
            Stepped(() => SignedInSession.LastCall("GetMap") != normal && !view.Context.CommandExecuting.Value);
            view.Context.OnSwitchModeClick();
        }

        /// <summary>
        /// Steps frames in the run that called it (up to ten seconds) until the condition holds.
        /// </summary>
        private static bool Stepped(Func<bool> holds)
        {
            var clock = Stopwatch.StartNew();
            while (!holds() && clock.ElapsedMilliseconds < 10000)
            {
                EngineLoop.Step();
                Thread.Sleep(1);
            }
            return holds();
        }
    }
}
