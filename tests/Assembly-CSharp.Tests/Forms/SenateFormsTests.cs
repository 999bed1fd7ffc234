/*
 * The test swaps the user's troops for 25 troopers, opens the senate form and checks its sector
 * totals. The saved troops are put back in finally, even when an assertion fails.
 */
using Assets.Model.Base.Gameplay.Troops;
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Forms.Senate;
using Xunit;

namespace Assembly_CSharp.Tests.Forms
{
    public class SenateFormsTests : FormJobs
    {
        [Fact]
        public void TheSenateShowsTheSectorsTroopTotals()
        {
            // The senate of the user's sector, with 25 troopers only, whatever earlier tests left.
            Troops kept = null;
            EditUser(u =>
            {
                // The user's own troops object is kept, so finally can put it back.
                kept = u.RawGameData.TroopsData.Troops;
                var troops = new Troops();
                troops.AddTroops(1, 25);
                u.RawGameData.TroopsData.Troops = troops;
            });
            try
            {
                var senate = OpenForm<SenateContext>(FormType.SenateForm);

                // 25 troopers of attack 12 each.
                Assert.Equal(25, senate.SectorInfoTab.TotalUnitsCount.Value);
                // 25 troopers at 12 attack each make 300.
                Assert.Equal(300, senate.SectorInfoTab.TotalAttack.Value);
            }
            finally
            {
                EditUser(u => u.RawGameData.TroopsData.Troops = kept);
            }
        }
    }
}
