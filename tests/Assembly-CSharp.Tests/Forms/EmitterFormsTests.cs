/*
 * Tests three emitter view models. The send form reads a tower written straight into the user's
 * locations, inside a temporary own alliance. The info form does not find its tower, so it must
 * fetch it through a canned GetOwnLocations answer; for that test the static tower data is swapped
 * for three levels and restored in finally. The history row is set twice with one state, as a
 * reused row is.
 */
using System.Collections.Generic;
using Assembly_CSharp.Tests.Commands.Alliances;
using Assembly_CSharp.Tests.Session;
using Assets.Model.Base.Gameplay.Locations;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Locations.Towers;
using Assets.Model.Base.Gameplay.Static.Data;
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Forms.Emitters;
using Xunit;

namespace Assembly_CSharp.Tests.Forms
{
    /// <summary>
    /// A tower's info and sending antigen from one of the alliance's towers.
    /// </summary>
    public class EmitterFormsTests : FormJobs
    {
        /// <summary>
        /// Puts tower 7301, at level 1 with 120 antigen, among the user's locations, where the send
        /// form can read it.
        /// </summary>
        private static void CacheTower()
        {
            EditUser(u => u.Locations.UpdateLocations(new List<Location>
            {
                new Location { Id = 7301, GameData = new LocationGameData { Name = "North tower", TowerData = new LocationTowerData { Level = 1, Antigen = 120 } } }
            }));
        }

        [Fact]
        public void SendingAntigenOffersTheTowersStockAndFollowsTheSlider()
        {
            // The alliance exists only inside this block, so the form is opened and checked while
            // the user belongs to it.
            using (new OwnAlliance())
            {
                CacheTower();

                var send = OpenForm<SendAntigenContext>(FormType.SendAntigenForm, new SendAntigenContext.State { LocationId = 7301 });

                Assert.Equal(120, send.MaxQuantity.Value);
                Assert.Equal(1, send.MinQuantity.Value);
                Assert.Equal(120, send.InputSelectorValue.Value);
                Assert.True(send.EnableSend.Value);
                Assert.Empty(send.Emitters);

                // The input shows 40 for a slider value of 39.6, so the value is rounded, not cut
                // down.
                SignedInSession.Run(() => send.SliderSelectorValue.Set(39.6));
                Assert.Equal(40, send.InputSelectorValue.Value);
                // Zero is below the minimum of 1, which turns sending off.
                SignedInSession.Run(() => send.SliderSelectorValue.Set(0));
                Assert.False(send.EnableSend.Value);
            }
        }

        [Fact]
        public void InfoOfATowerNotCachedFetchesItAndShowsItsLevelsAntigenAndUpgradeProgress()
        {
            StaticTowerData before = null;
            EditStatic(data =>
            {
                before = data.TowerData;
                data.TowerData = new StaticTowerData
                {
                    MaximumTowerLevel = 3,
                    UpgradePrice = new[] { new Resources { Money = 20000 }, new Resources { Money = 40000 } },
                    AntigenLimitByLevel = new double[] { 100, 500, 900 }
                };
            });
            try
            {
                // Queued before the form opens, because opening it for the unknown id 7302 starts
                // the fetch.
                SignedInSession.SetNextAnswer("GetOwnLocations", "{\"l\":[{\"i\":7302,\"g\":{\"n\":\"South tower\",\"td\":{\"l\":2,\"a\":150,\"r\":{\"m\":10000}}}}],\"u\":[]}");

                var info = OpenForm<EmitterInfoContext>(FormType.EmitterInfoForm, new EmitterInfoContext.State { LocationId = 7302, NeedToGoBack = true });
                SignedInSession.StepUntil(() => info.TitleText.Value == "South tower", "the tower to be fetched");
                // One more frame after the title arrives, so the values derived from the fetched
                // tower are refreshed as well.
                SignedInSession.StepFrames(1);

                Assert.True(info.CanGoBack.Value);
                // Level 2 gives 500, the second entry of AntigenLimitByLevel. The 150 antigen
                // against 500 gives the 0.3 occupancy.
                Assert.Equal(500, info.Info.AntigenMaxCount.Value);
                Assert.Equal("150/500", info.Info.AntigenCountString.Value);
                Assert.Equal(0.3f, info.Info.AntigenOccupancy.Value, 3);
                Assert.False(info.Info.IsMaxLevel.Value);
                // 25 equals the answer's 10000 money out of 40000, the second UpgradePrice entry,
                // as a percentage.
                Assert.Equal(25, info.Info.Upgrades.Value);
            }
            finally
            {
                // Restores the saved static tower data even when an assertion failed.
                EditStatic(data => data.TowerData = before);
            }
        }

        [Fact]
        public void AHistoryRowOfAPlayerWithoutANoteCanBeShownAgain()
        {
            var row = new EmitterHistoryItemContext();
            var state = new EmitterHistoryItemContext.State { ResourceTransfer = new ResourceTransfer { UserId = 880991, Date = System.DateTime.UtcNow, Resources = new Resources() } };

            // As the history list sets its reused rows again on the next refresh.
            SignedInSession.Run(() => row.Set(state));
            // The second Set must succeed on a row that already holds this state.
            SignedInSession.Run(() => row.Set(state));

            // No note is known for user 880991, so the row's user keeps -1.
            Assert.Equal(-1, row.User.UserId);
        }
    }
}
