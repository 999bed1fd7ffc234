/*
 * Tests the map and radar commands against canned replies and checks their caching. A second
 * identical request must not reach the server: the count of calls per method on the fake game
 * server stays the same, and the same notes come back from the caches. The radar tests first mark
 * the cached radar locations stale, since state shared with earlier tests may still hold a fresh
 * cache.
 */
using System;
using System.Linq;
using Assembly_CSharp.Tests.Session;
using Assets.Model.Base;
using Assets.Model.Base.Gameplay.Locations;
using Assets.Model.Base.Gameplay.Map;
using Xunit;
using static Assembly_CSharp.Tests.Commands.Alliances.AllianceCalls;

namespace Assembly_CSharp.Tests.Commands.Locations
{
    /// <summary>
    /// The world map by blocks and the radar's locations: what the server sends is kept in the
    /// note caches and served from them while it is fresh.
    /// </summary>
    [Collection("Shared model state")]
    public class MapTests : IClassFixture<FreshStart>
    {
        /// <summary>
        /// Counts the calls with this method name recorded by the fake game server. The tests
        /// compare the count before and after a repeated command.
        /// </summary>
        private static int Calls(string method)
        {
            return SignedInSession.Servers.Game.Calls.Count(c => c.Method == method);
        }

        /// <summary>
        /// The radar's cached locations count as stale, as a quarter of an hour later.
        /// </summary>
        private static void ForgetRadarLocations()
        {
            // Sets LastUpdate through reflection on LocationWrapperReadOnly to the earliest
            // DateTime, so the next radar command can't treat its cache as fresh.
            Edit(u => typeof(LocationWrapperReadOnly).GetProperty("LastUpdate").SetValue(u.Locations, DateTime.MinValue));
        }

        [Fact]
        public void AMapRectIsAskedByItsUnknownBlocksAndThenServedFromTheCache()
        {
            // A 10 × 10 rect, from (1000, 1000) to (1009, 1009).
            var rect = new MapRect { X1 = 1000, Y1 = 1000, X2 = 1009, Y2 = 1009 };
            // One location, 7020, at (1003, 1004) inside the rect, tied by "c" to alliance 8272,
            // whose note the command then fetches.
            Answer("GetMap", "{'n':[],'l':[{'i':7020,'a':'Ruins','m':{'x':1003,'y':1004},'c':8272}],'a':[]}");
            Answer("GetAllianceNotes", "[{'i':8272,'g':0,'a':'Moles'}]");
            GetMapCmd c = null;

            Assert.True(SignedInSession.Execute(() => c = new GetMapCmd(rect)));
            // The request names the map blocks to load under "b". The test only checks that the
            // list isn't empty.
            Assert.NotEmpty(Sent("GetMap")["b"]);
            Assert.Equal(new long[] { 7020 }, c.Dto.LocationNotes.Select(n => n.Id));
            Assert.Equal("Moles", SignedInSession.Run(() => AppModel.AllianceNotes[8272].Name));

            // Calls are counted before the repeat. The second GetMapCmd on the same rect must add
            // none and still return 7020 from the cache.
            var calls = Calls("GetMap");
            Assert.True(SignedInSession.Execute(() => c = new GetMapCmd(rect)));
            Assert.Equal(calls, Calls("GetMap"));
            Assert.Equal(new long[] { 7020 }, c.Dto.LocationNotes.Select(n => n.Id));
        }

        [Fact]
        public void RadarLocationsAreKeptForTheRadarLevelAndServedFromTheCacheWhileFresh()
        {
            // Marks the cache stale so this first command really calls the server.
            ForgetRadarLocations();
            Answer("GetRadarLocations", "{'l':[{'i':7030,'a':'Outpost'}],'n':[]}");

            Assert.True(SignedInSession.Execute(() => new GetRadarLocationsCmd()));
            // The reply's location ids are kept as the cached radar ids, and its notes go into
            // LocationNotes.
            Assert.Equal(new long[] { 7030 }, Read(u => u.Locations.CachedRadarLocationsIds.ToArray()));
            Assert.Equal("Outpost", SignedInSession.Run(() => AppModel.LocationNotes[7030].Name));

            // While the cache is fresh, a second command makes no server call and builds its
            // response from the cached notes.
            var calls = Calls("GetRadarLocations");
            GetRadarLocationsCmd c = null;
            Assert.True(SignedInSession.Execute(() => c = new GetRadarLocationsCmd()));
            Assert.Equal(calls, Calls("GetRadarLocations"));
            Assert.Equal("Outpost", c.Response.Value.LocationNotes.Single().Name);
        }

        [Fact]
        public void TheRadarsLocationsBringTheirAlliancesNotesAndTheUsersOwnLocations()
        {
            ForgetRadarLocations();
            var me = SignedInSession.Run(() => AppModel.UserId);
            // The reply's location 7031 is owned ("o") by the signed-in user, and its user note
            // links ("x") to alliance 8273.
            Answer("GetRadarLocations", "{'l':[{'i':7031,'a':'Home','o':" + me + "}],'n':[{'i':8973,'n':'Ally','x':8273}]}");
            Answer("GetAllianceNotes", "[{'i':8273,'g':0,'a':'Otters'}]");
            Answer("GetOwnLocations", "{'l':[{'i':7031,'g':{'n':'Home'}}],'u':[]}");
            GetLocationsCmd c = null;

            Assert.True(SignedInSession.Execute(() => c = new GetLocationsCmd()));

            // The alliance ids from the user notes are sent as a bare list to GetAllianceNotes.
            Assert.Equal(8273, (long)Sent("GetAllianceNotes")[0]);
            // The user's own location among the radar's is fetched in full through
            // GetOwnLocations, and comes back in OwnLocations.
            Assert.Equal(7031, (long)Sent("GetOwnLocations")["l"][0]);
            Assert.Equal(new long[] { 7031 }, c.Dto.Locations.Select(n => n.Id));
            Assert.Contains(c.Dto.OwnLocations, l => l.Id == 7031 && l.GameData.Name == "Home");
        }
    }
}
