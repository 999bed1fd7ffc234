using System;
using System.Collections.Generic;
using System.Linq;
using Assembly_CSharp.Tests.Session;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Static.Data;
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Forms.Wonder;
using Json;
using Xunit;

namespace Assembly_CSharp.Tests.Forms
{
    /// <summary>
    /// The wonder's bonus pickers and list, and the alliance's tournament logo picker.
    /// </summary>
    public class WonderFormsTests : FormJobs
    {
        private const string Bonuses = "{\"b\":[" +
            "{\"i\":1,\"k\":0,\"n\":{\"c\":\"Attack\"},\"e\":[]}," +
            "{\"i\":2,\"k\":0,\"n\":{\"c\":\"Defence\"},\"e\":[]}," +
            "{\"i\":3,\"k\":1,\"n\":{\"c\":\"Slow march\"},\"e\":[]}," +
            "{\"i\":4,\"k\":0,\"n\":{\"c\":\"Speed\"},\"e\":[]}]}";

        private static void WithBonuses(Action test)
        {
            var wonderData = SignedInSession.Run(() => StaticData.Current.WonderData);
            SignedInSession.Run(() =>
            {
                StaticData.Current.WonderData = Bonuses.FromJsonStr<StaticWonderData>();
                StaticData.Current.WonderData.Cache();
            });
            try
            {
                test();
            }
            finally
            {
                SignedInSession.Run(() => StaticData.Current.WonderData = wonderData);
            }
        }

        [Fact]
        public void TheBonusSelectionOffersTheFreeBonusesOfItsKindAndAnswersThePickedOne()
        {
            WithBonuses(() =>
            {
                var answer = (Position: -1, Bonus: -1);
                var select = OpenForm<WonderBonusSelectContext>(FormType.WonderBonusSelectForm, new WonderBonusSelectContext.State
                {
                    BonusesInUse = new List<int> { 1 },
                    IsPositive = true,
                    Position = 2,
                    OnAnswer = (position, bonus) => answer = (position, bonus)
                });

                Assert.Equal(new[] { "Defence", "Speed" }, select.Items.Select(i => i.Bonus.BonusName.Value));
                Assert.True(select.Items.First().ItemSelected.Value);

                SignedInSession.Run(() =>
                {
                    select.Items.Last().OnClickCallback();
                    select.OnСhooseButtonClicked();
                });
                Assert.False(select.Items.First().ItemSelected.Value);
                Assert.Equal((2, 4), answer);
            });
        }

        [Fact]
        public void TheBonusViewListsEveryBonusOfBothKinds()
        {
            WithBonuses(() =>
            {
                var view = OpenForm<WonderBonusViewContext>(FormType.WonderBonusViewForm);

                Assert.Equal(new[] { 1, 2, 3, 4 }, view.Items.Select(i => i.Bonus.BonusId.Value));
                Assert.Equal(new[] { true, true, false, true }, view.Items.Select(i => i.IsPositive.Value));
            });
        }

        [Fact]
        public void TheLogoSelectionListsTheServersLogosAndMarksThePickedOne()
        {
            SignedInSession.SetNextAnswer("Alliance.GetAvailableLogos", "[\"logo_wolf\",\"logo_bear\",\"logo_hawk\"]");

            var logos = OpenForm<WonderAllianceLogoSelectContext>(FormType.WonderAllianceLogoSelectForm);
            SignedInSession.StepUntil(() => logos.Items.Count == 3, "the logos to come");

            Assert.Equal(new[] { true, false, false }, logos.Items.Select(i => i.ItemSelected.Value));
            SignedInSession.Run(() => logos.Items.ElementAt(1).OnClick());
            Assert.Equal(new[] { false, true, false }, logos.Items.Select(i => i.ItemSelected.Value));
        }
    }
}
