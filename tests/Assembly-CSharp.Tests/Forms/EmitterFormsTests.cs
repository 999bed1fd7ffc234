using System.Collections.Generic;
using Assembly_CSharp.Tests.Commands.Alliances;
using Assembly_CSharp.Tests.Session;
using Assets.Model.Base.Gameplay.Locations;
using Assets.Model.Base.Gameplay.Locations.Towers;
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Forms.Emitters;
using Xunit;

namespace Assembly_CSharp.Tests.Forms
{
    /// <summary>
    /// Sending antigen from one of the alliance's towers.
    /// </summary>
    public class EmitterFormsTests : FormJobs
    {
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
            using (new OwnAlliance())
            {
                CacheTower();

                var send = OpenForm<SendAntigenContext>(FormType.SendAntigenForm, new SendAntigenContext.State { LocationId = 7301 });

                Assert.Equal(120, send.MaxQuantity.Value);
                Assert.Equal(1, send.MinQuantity.Value);
                Assert.Equal(120, send.InputSelectorValue.Value);
                Assert.True(send.EnableSend.Value);
                Assert.Empty(send.Emitters);

                SignedInSession.Run(() => send.SliderSelectorValue.Set(39.6));
                Assert.Equal(40, send.InputSelectorValue.Value);
                SignedInSession.Run(() => send.SliderSelectorValue.Set(0));
                Assert.False(send.EnableSend.Value);
            }
        }
    }
}
