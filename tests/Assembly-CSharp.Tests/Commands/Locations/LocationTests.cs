/*
 * Tests the location commands against canned server replies. Each test calls Answer with the reply
 * a command should get and runs the command through SignedInSession.Execute, which returns whether
 * it succeeded. It then checks the request that was sent, through Sent, and what reached the
 * model: the LocationNotes cache, the user's locations and resources, or the Location objects it
 * passed in. The class shares model state with other test classes, so any static data a test swaps
 * out is put back afterwards.
 */
using System.Collections.Generic;
using System.Linq;
using Assembly_CSharp.Tests.Session;
using Assets.Model.Base;
using Assets.Model.Base.Common.Errors;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Locations;
using Assets.Model.Base.Gameplay.Locations.Mines;
using Assets.Model.Base.Gameplay.Locations.Monsters;
using Assets.Model.Base.Gameplay.Locations.Notes;
using Assets.Model.Base.Gameplay.Locations.Towers;
using Assets.Model.Base.Gameplay.Locations.Towers.Commands;
using Assets.Model.Base.Gameplay.Locations.Wonder;
using Assets.Model.Base.Gameplay.Locations.Wonder.Commands;
using Assets.Model.Base.Gameplay.Map;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Static.Data;
using Xunit;
using static Assembly_CSharp.Tests.Commands.Alliances.AllianceCalls;

namespace Assembly_CSharp.Tests.Commands.Locations
{
    /// <summary>
    /// The locations of the world map: their notes, the user's own towers, mines and wonder, and
    /// the monsters the radar finds.
    /// </summary>
    [Collection("Shared model state")]
    public class LocationTests : IClassFixture<FreshStart>
    {
        /// <summary>
        /// Reads a note from the LocationNotes cache inside the signed-in session, so it sees
        /// whatever the commands stored there.
        /// </summary>
        private static LocationNote Note(long id)
        {
            return SignedInSession.Run(() => AppModel.LocationNotes[id]);
        }

        /// <summary>
        /// Puts a note into the cache before a command runs. Commands that update a location's note
        /// as well as the location need that note to exist already.
        /// </summary>
        private static void KnowNote(LocationNote note)
        {
            SignedInSession.Run(() => AppModel.LocationNotes.Update(note));
        }

        [Fact]
        public void NotesFetchedAreKept()
        {
            // One note, id 7001, named Crater. The test expects its id to go out under "i" and its
            // name to land in the cache.
            Answer("GetLocationNotes", "[{'i':7001,'g':0,'a':'Crater'}]");

            Assert.True(SignedInSession.Execute(() => new GetLocationNotesCmd(new List<long> { 7001 })));

            // The request's "i" is a list of ids, and the first one must be the id the command was
            // given.
            Assert.Equal(7001, (long)Sent("GetLocationNotes")["i"][0]);
            Assert.Equal("Crater", Note(7001).Name);
        }

        [Fact]
        public void APositionIsAskedByTowerNumber()
        {
            Answer("GetLocationPosition", "{'x':3,'y':4}");
            // Kept outside the lambda so the response can be read once Execute returns.
            GetLocationPositionCmd c = null;

            Assert.True(SignedInSession.Execute(() => c = new GetLocationPositionCmd(5)));

            // The tower number given to the constructor goes out under "n". The reply's y of 4
            // then comes back as Dto.Y.
            Assert.Equal(5, (int)Sent("GetLocationPosition")["n"]);
            Assert.Equal(4, c.Response.Dto.Y);
        }

        [Fact]
        public void OwnLocationsOfASegmentBringTheNotesOfTheirUsers()
        {
            // The reply carries locations under "l" and user notes under "u". The test expects
            // user 8962's note to be stored in UserNotes, not just returned.
            Answer("GetOwnLocations", "{'l':[{'i':7002,'g':{'n':'Keep'}}],'u':[{'i':8962,'n':'Keeper'}]}");
            GetOwnLocationsFromSegmentCmd c = null;

            Assert.True(SignedInSession.Execute(() => c = new GetOwnLocationsFromSegmentCmd(new List<long> { 7002 }, 0)));

            Assert.Equal(7002, (long)Sent("GetOwnLocations")["l"][0]);
            Assert.Equal("Keep", c.Response.Dto.Locations[0].GameData.Name);
            Assert.Equal("Keeper", SignedInSession.Run(() => AppModel.UserNotes[8962].UserName));
        }

        [Fact]
        public void OwnLocationsAreCachedAndTheTowersTheirTransfersNameGetNotes()
        {
            // Tower 7003 has one antigen transfer, from "s" 7003 to "t" 7004. The test expects the
            // command to ask for 7004's note only, since 7003's note comes from the own-location
            // data itself.
            Answer("GetOwnLocations", "{'l':[{'i':7003,'g':{'n':'Spire','td':{'l':1,'a':50,'at':[{'s':7003,'t':7004,'a':5}]}}}],'u':[]}");
            Answer("GetLocationNotes", "[{'i':7004,'g':0,'a':'Far Spire'}]");

            Assert.True(SignedInSession.Execute(() => new GetOwnLocationsCmd(new List<long> { 7003 })));

            Assert.Equal("Spire", Read(u => u.Locations[7003].GameData.Name));
            Assert.Equal("Spire", Note(7003).Name);
            // Exactly one id, 7004, is asked for. The own location 7003 is not asked for again.
            Assert.Equal(new long[] { 7004 }, Sent("GetLocationNotes")["i"].Select(t => (long)t));
            Assert.Equal("Far Spire", Note(7004).Name);
        }

        [Fact]
        public void ACollectedMineKeepsTheTimeOfTheCollection()
        {
            // A mine of type 1, with a matching note seeded so the collection can update both.
            var mine = new Location { Id = 7005, GameData = new LocationGameData { MineData = new LocationMineData { TypeId = 1 } } };
            KnowNote(new LocationNote { Id = 7005, MineInfo = new LocationNoteMineData { TypeId = 1 } });
            // The current mine static data is saved so the finally block can restore it for the
            // tests that share this state.
            var mines = SignedInSession.Run(() => StaticData.Current.MineData);
            // Declares type 1 as a Money mine so the command can resolve the mine's resource.
            SignedInSession.Run(() => StaticData.Current.MineData = new StaticMineData { MineTypes = new[] { new MineType { TypeId = 1, ResourceType = ResourceTypeId.Money } } });
            try
            {
                Assert.True(SignedInSession.Execute(() => new CollectMineResourcesCmd(mine)));
            }
            finally
            {
                // Runs even when the command throws or the assertion fails, so the swapped static
                // data never outlives this test.
                SignedInSession.Run(() => StaticData.Current.MineData = mines);
            }

            Assert.Equal(7005, (long)Sent("CollectMineResources")["i"]);
            // The time is set on the very Location object passed in, not on a copy fetched from
            // the model.
            Assert.NotNull(mine.GameData.MineData.LastCollectionTime);
        }

        [Fact]
        public void MonstersTheRadarFindsAreKeptWithTheLevelsAskedFor()
        {
            // One monster, 7006, in the reply.
            Answer("GetRadarMonsters", "[{'i':7006,'.m':{'t':1,'hp':10}}]");

            // Radar levels 1 and 2 around position (10, 20).
            Assert.True(SignedInSession.Execute(() => new GetRadarMonstersCmd(new[] { 1, 2 }, new MapPos(10, 20))));

            var sent = Sent("GetRadarMonsters");
            // The levels go out as the list "l" and the position as "p" with its own x and y.
            Assert.Equal(2, (int)sent["l"][1]);
            Assert.Equal(20, (int)sent["p"]["y"]);
            // The monster ids become the accessible set, and the levels asked for are kept as the
            // radar's selected levels.
            Assert.Equal(new long[] { 7006 }, SignedInSession.Run(() => AppModel.LocationNotes.AccessibleMonsters.ToArray()));
            Assert.Equal(new[] { 1, 2 }, SignedInSession.Run(() => AppModel.LocationNotes.MonstersRadarSelectedLevels));
        }

        [Fact]
        public void AContributionBuysWhatIsMissingAndIsGivenBackWhenTheServerRefuses()
        {
            // Resources(gold, money): adds 10 gold and 60 money so the contribution can be paid
            // whatever earlier tests left.
            Edit(u => u.Resources.Add(new Resources(10, 60)));
            var before = Read(u => u.Resources.Raw);
            var gold = before.GoldMoney;
            var money = before.Money;
            // A local function, so each Execute builds a fresh command with the same arguments:
            // 100 money in all, 40 of it bought for 10 gold.
            ContributeResourcesCmd Contribute() => new ContributeResourcesCmd(7003, Resources.FromMoney(100), Resources.FromMoney(40), Resources.FromGoldMoney(10));

            Assert.True(SignedInSession.Execute(Contribute));
            var sent = Sent("ContributeResources")["o"];
            Assert.Equal(7003, (long)sent["i"]);
            // The total goes out as "r" and the bought part as "m", both inside the "o" object.
            Assert.Equal(100, (double)sent["r"]["m"]);
            Assert.Equal(40, (double)sent["m"]["m"]);
            // Of the 100 money, 40 is bought with gold, so the user's own money drops by 100 − 40
            // = 60 and gold by 10.
            Assert.Equal(money - 60, Read(u => u.Resources.Raw.Money));
            Assert.Equal(gold - 10, Read(u => u.Resources.Raw.GoldMoney));

            // After the first contribution the balance is money − 60 and gold − 10, so adding 10
            // and 60 brings it back to the starting values.
            Edit(u => u.Resources.Add(new Resources(10, 60)));
            // The next ContributeResources call fails with ObjectNotFound, so Execute returns
            // false.
            SignedInSession.SetNextFault("ContributeResources", ErrorCode.Generic_ObjectNotFound, "gone");
            Assert.False(SignedInSession.Execute(Contribute));
            // The refused contribution must leave the balances where they were, so anything taken
            // for it was given back.
            Assert.Equal(money, Read(u => u.Resources.Raw.Money));
            Assert.Equal(gold, Read(u => u.Resources.Raw.GoldMoney));
        }

        [Fact]
        public void SentAntigenLeavesTheSourceAndReachesTheTargetLessThePenalty()
        {
            // Source tower with 50 antigen and target with none. The command works on these
            // objects directly.
            var source = new Location { Id = 7003, GameData = new LocationGameData { TowerData = new LocationTowerData { Antigen = 50 } } };
            var target = new Location { Id = 7004, GameData = new LocationGameData { TowerData = new LocationTowerData { Antigen = 0 } } };

            // Sends 10 antigen, of which 8 arrive.
            Assert.True(SignedInSession.Execute(() => new SendAntigenCmd(source, target, 10, 8)));

            var sent = Sent("SendAntigen");
            Assert.Equal(7004, (long)sent["t"]);
            Assert.Equal(10, (int)sent["a"]);
            // The source loses the full 10 (50 → 40) and the target gains only 8, so 2 are lost on
            // the way.
            Assert.Equal(40, source.GameData.TowerData.Antigen);
            Assert.Equal(8, target.GameData.TowerData.Antigen);
        }

        [Fact]
        public void WonderBonusesGoToTheLocationAndItsNote()
        {
            var wonder = new Location { Id = 7009, GameData = new LocationGameData { WonderData = new LocationWonderData() } };
            // The wonder's note must be in the cache so the command can copy the bonuses into it.
            KnowNote(new LocationNote { Id = 7009, WonderInfo = new LocationNoteWonderData() });
            var bonuses = new Dictionary<long, int> { { 8201, 3 } };

            Assert.True(SignedInSession.Execute(() => new UpdateWonderBonusesCmd(wonder, bonuses)));

            // The dictionary goes out as a JSON object under "b", so its long key 8201 appears as
            // the string "8201".
            Assert.Equal(3, (int)Sent("UpdateWonderBonuses")["b"]["8201"]);
            Assert.Equal(3, wonder.GameData.WonderData.Bonuses[8201]);
            // The same bonus reaches both the Location's WonderData and the cached note's
            // WonderInfo.
            Assert.Equal(3, Note(7009).WonderInfo.Bonuses[8201]);
        }
    }
}
