/*
 * Tests for the sector commands. Each test runs a command through the signed-in session against
 * the scripted server. It then checks the request that World.Sent recorded and the user state read
 * back through World.Read or AppModel. Fault cases arm the next reply with SetNextFault before
 * executing, so the earlier value must survive in both the sector and the user's note. All tests
 * share one model state, so every test that adds static types or scene objects removes them again,
 * either inline or in a finally block.
 */
using System.Collections.Generic;
using System.Linq;
using Assembly_CSharp.Tests.Session;
using Assets.Model.Base;
using Assets.Model.Base.Common.Errors;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Common.SceneObjects;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay.SectorScene;
using Json;
using Xunit;

namespace Assembly_CSharp.Tests.Commands.World
{
    /// <summary>
    /// The xUnit collection keeps these tests from running in parallel with the other tests of the
    /// same collection, all of which work on the shared AppModel.
    /// </summary>
    [Collection("Shared model state")]
    public class SectorSceneCmdTests : IClassFixture<FreshStart>
    {
        [Fact]
        public void SetSectorNameRenamesTheSectorAndItsNoteAndTakesItBackOnAFault()
        {
            // Execute returns true when the command succeeds. The new name must then show in three
            // places: the request, the user's sector and the user's own note.
            Assert.True(SignedInSession.Execute(() => new SetSectorNameCmd("Outpost")));

            // SetSectorName sends the bare name, not an object, so the recorded request is cast
            // straight to a string.
            Assert.Equal("Outpost", (string)World.Sent("SetSectorName"));
            Assert.Equal("Outpost", World.Read(u => u.Sector.Name));
            Assert.Equal("Outpost", SignedInSession.Run(() => AppModel.UserNotes[AppModel.UserId].SectorName));

            // The fault is armed for the next SetSectorName call only, so the command reports
            // false. The name must stay the earlier one in both the sector and the note, which
            // shows the change is taken back.
            SignedInSession.SetNextFault("SetSectorName", ErrorCode.Sector_InvalidName, "taken");
            Assert.False(SignedInSession.Execute(() => new SetSectorNameCmd("Taken")));
            Assert.Equal("Outpost", World.Read(u => u.Sector.Name));
            Assert.Equal("Outpost", SignedInSession.Run(() => AppModel.UserNotes[AppModel.UserId].SectorName));
        }

        [Fact]
        public void SetAvatarShowsTheAvatarAndTakesItBackOnAFault()
        {
            Assert.True(SignedInSession.Execute(() => new SetAvatarCmd("7")));

            // Unlike the sector name, the avatar travels inside an object under the "a" key.
            Assert.Equal("7", (string)World.Sent("SetAvatar")["a"]);
            Assert.Equal("7", World.Read(u => u.Sector.Avatar));
            Assert.Equal("7", SignedInSession.Run(() => AppModel.UserNotes[AppModel.UserId].SectorAvatar));

            // Any error code makes the command fail, and the avatar set by the first call must
            // stay.
            SignedInSession.SetNextFault("SetAvatar", ErrorCode.Unknown, "no");
            Assert.False(SignedInSession.Execute(() => new SetAvatarCmd("9")));
            Assert.Equal("7", World.Read(u => u.Sector.Avatar));
            Assert.Equal("7", SignedInSession.Run(() => AppModel.UserNotes[AppModel.UserId].SectorAvatar));
        }

        [Fact]
        public void SetPlayerInfoKeepsTheNameAndPlatformId()
        {
            Assert.True(SignedInSession.Execute(() => new SetPlayerInfoCmd("Dana", "G:42")));

            Assert.Equal("G:42", (string)World.Sent("SetPlayerInfo")["g"]);
            // The name and the platform id are joined into one string, so one assertion covers
            // both fields of the raw social data.
            Assert.Equal("Dana G:42", World.Read(u => u.RawSocialData.FullName + " " + u.RawSocialData.GameCenterIdMobile));
            Assert.Equal("Dana", SignedInSession.Run(() => AppModel.UserNotes[AppModel.UserId].UserName));
        }
    
        [Fact]
        public void TappingAResourceBuildingTakesFromItsStorageOnlyWhatFitsUnderTheLimit()
        {
            // The setup, the click and the undoing all run inside one edit of the user, so the
            // building is restored before any other test sees it. Only the storage left after the
            // click is returned.
            var storage = SignedInSession.Run(() =>
            {
                using (var u = AppModel.EditUser())
                {
                    var building = u.Sector.Buildings.Find(b => b.Id == 1);
                    var limit = u.Resources.ResourcesLimit;
                    // The limit becomes the Clone of the current resources raised by 100 money,
                    // leaving 100 of room. The 40 in storage fit under that room, so the click
                    // should take all of them and leave 0.
                    u.Resources.ResourcesLimit = u.Resources.Raw.Clone();
                    u.Resources.ResourcesLimit.Money += 100;
                    building.BuildingInfo.LocalStorage = Resources.FromMoney(40);

                    u.Sector.ClickResourceBuilding(building);

                    // The storage is read before the cleanup. Then everything the setup and the
                    // click touched is put back: the storage, the list of clicked buildings, the
                    // collection time, the old limit, and 40 money taken off the raw resources.
                    var left = building.BuildingInfo.LocalStorage;
                    building.BuildingInfo.LocalStorage = null;
                    u.Sector.PurgeClickedBuildings();
                    building.BuildingInfo.LastTimeCollected = null;
                    u.Resources.ResourcesLimit = limit;
                    u.Resources.Raw.Money -= 40;
                    return left;
                }
            });

            Assert.Equal(0, storage.Money);
        }

        [Fact]
        public void SaveSceneDropsTheDeletedDecorKeepsTheMovedOneAndCreditsTheCompensation()
        {
            // Type 9401 is added only when it is missing, because the shared static data may
            // already hold it from an earlier run.
            World.Static(s =>
            {
                if (!s.SceneObjectTypes.Exists(t => t.Id == 9401))
                    s.SceneObjectTypes.Add("{\"i\":9401,\"bi\":{\"g\":4,\"d\":true,\"lc\":[{}]}}".FromJsonStr<SceneObjectType>(false));
            });
            World.Edit(u =>
            {
                // Two objects of that type go into the raw sector scene: 801 is to be deleted and
                // 802 moved.
                foreach (var id in new[] { 801, 802 })
                    u.RawGameData.Sector.SectorScene.SceneObjects.Add(("{\"i\":" + id + ",\"t\":9401,\"c\":{},\"bi\":{},\"gi\":{\"x\":1,\"y\":1}}").FromJsonStr<SceneObject>(false));
            });
            var money = World.Read(u => u.Resources.Raw.Money);
            // The next SaveScene reply is armed with 10 under "m", and the money must grow by
            // exactly that much.
            SignedInSession.SetNextAnswer("SaveScene", "{\"m\":10}");
            try
            {
                // As the sector's editing does: the moves are written into the user's objects, which
                // go to the server without the deleted ones.
                var scene = World.Read(u =>
                {
                    // 802 is moved to x 5 through the sector's building, and the object sent under
                    // id 802 must carry that x.
                    var moved = u.Sector.Buildings.Find(b => b.Id == 802);
                    moved.GraphicsInfo.X = 5;
                    return new Scene { SceneObjects = u.RawGameData.Sector.SectorScene.SceneObjects.FindAll(b => b.Id != 801) };
                });

                // SaveSceneCmd is reached by its full type name through ExecuteHidden. Its
                // arguments are the scene and the list of deleted ids.
                Assert.True(World.ExecuteHidden("Assets.Model.Base.Gameplay.SectorScene.SaveSceneCmd", scene, new List<long> { 801 }));

                // The request holds the deleted ids under "d" and the scene's objects under "s"
                // then "o".
                Assert.Equal(801, (long)World.Sent("SaveScene")["d"][0]);
                Assert.Equal(5, (int)World.Sent("SaveScene")["s"]["o"].Single(o => (long)o["i"] == 802)["gi"]["x"]);
                // After the save, only 802 is left of type 9401, the deleted type is recorded, and
                // the money is up by the 10 from the reply.
                Assert.Equal(new long[] { 802 }, World.Read(u => u.Sector.Buildings.FindAll(b => b.TypeId == 9401).ConvertAll(b => b.Id)));
                Assert.Contains(9401L, World.Read(u => u.RawGameData.Sector.BuildingsDeletedByUserTypeIds));
                Assert.Equal(money + 10, World.Read(u => u.Resources.Raw.Money));
            }
            finally
            {
                // Every object of type 9401 is removed even when an assertion fails, so none of
                // them stays in the shared scene.
                World.Edit(u => u.RawGameData.Sector.SectorScene.SceneObjects.RemoveAll(b => b.TypeId == 9401));
            }
        }
    }
}
