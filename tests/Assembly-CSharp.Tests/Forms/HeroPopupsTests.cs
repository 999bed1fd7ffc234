/*
 * Tests the hero's material popups, the level-up alert and the resurrection against a session
 * whose static data holds one craft material, Scrap, priced at 2.6 silver a piece in every grade,
 * and whose hero owns 5 pieces of its grade 1. The constructor swaps in those lists and keeps the
 * old ones, plus the hero's level, experience and state. Dispose puts all of them back, so each
 * test starts from 5 pieces and the hero's own level. Most tests open a popup with the state its
 * real caller would pass, stub the server's next answer, click, and then read the user model once
 * the answer is applied.
 */
using System.Collections.Generic;
using System.Linq;
using Assembly_CSharp.Tests.Session;
using Assets.Model.Base;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Hero.Data;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Static.Data;
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Common.Navigation;
using Assets.ViewModel.Base.Forms.Depository;
using Assets.ViewModel.Base.Forms.Hero;
using Assets.ViewModel.Base.Popups;
using Assets.ViewModel.Base.Popups.Hero;
using Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Assembly_CSharp.Tests.Forms
{
    /// <summary>
    /// The hero's popups on a static craft material (scrap) that sells for 2.6 silver a piece
    /// and a hero who owns 5 pieces of its grade 1.
    /// </summary>
    public class HeroPopupsTests : FormJobs
    {
        /// <summary>
        /// Type id of the only craft material the static data holds while these tests run; the
        /// requests and the hero's grade table are keyed by it.
        /// </summary>
        private const int Scrap = 801;

        /// <summary>
        /// The static craft material list replaced in the constructor and put back last in Dispose.
        /// </summary>
        private List<CraftMaterialType> _savedMaterials;
        private HeroMaterials _savedHeroMaterials;
        /// <summary>
        /// The hero's level, experience and state, packed as ints in that order and read back by
        /// index in Dispose; the state is cast to and from HeroState.
        /// </summary>
        private int[] _savedHero;

        public HeroPopupsTests()
        {
            EditStatic(data =>
            {
                _savedMaterials = data.HeroData.CraftMaterials;
                // Every grade gets the same sell price, so whichever grade a test uses sells at
                // 2.6 silver a piece.
                data.HeroData.CraftMaterials = new List<CraftMaterialType>
                {
                    new CraftMaterialType { TypeId = Scrap, Name = new LocalizedText { Value = "Scrap" }, Url = "scrap", GradeInfos = Enumerable.Range(0, StaticHeroData.GradesCount).Select(g => new MaterialGradeInfo { SellPrice = Resources.FromSilver(2.6) }).ToArray() }
                };
            });
            EditUser(user =>
            {
                _savedHeroMaterials = user.Hero.HeroData.CraftMaterials;
                _savedHero = new[] { user.Hero.Level, user.Hero.HeroData.Experience, (int)user.Hero.State };
                // A fresh grade table with only grade 1 filled: 5 pieces to sell or merge, and
                // every other grade at 0.
                var grades = new int[StaticHeroData.GradesCount];
                grades[1] = 5;
                user.Hero.HeroData.CraftMaterials = new HeroMaterials { MaterialGradesByType = new Dictionary<int, int[]> { { Scrap, grades } } };
            });
        }

        public override void Dispose()
        {
            base.Dispose();
            EditUser(user =>
            {
                user.Hero.HeroData.CraftMaterials = _savedHeroMaterials;
                user.Hero.HeroData.Level = _savedHero[0];
                user.Hero.HeroData.Experience = _savedHero[1];
                user.Hero.ChangeStatus((HeroState)_savedHero[2]);
                // Raising the level-changed event lets the program's watchers take the restored
                // level as well, not just the model field.
                user.Hero.OnLevelChanged.Enqueue();
            });
            // A frame, so the level-up watcher takes the restored level before a next test raises it.
            SignedInSession.StepFrames(1);
            EditStatic(data => data.HeroData.CraftMaterials = _savedMaterials);
        }

        [Fact]
        public void SellingMaterialsPricesThemAtTheRoundedSilverPriceAndSendsTheSale()
        {
            var silver = ReadUser(user => user.Resources.Raw.Silver);
            // The state MaterialInfoContext.OnSellButtonClick opens the popup with.
            var sale = OpenPopup<SellMaterialPopupContext>(AppViewModel.Popups, PopupType.SellMaterialPopup, new SellMaterialPopupContext.State
            {
                MaterialsCountForSell = 4, Data = new MaterialItemData { TypeId = Scrap, Grade = 1, Count = 5 }
            });

            // The piece price of 2.6 silver is rounded to 3, so selling 4 of the 5 pieces comes to
            // 4 × 3 = 12.
            Assert.Equal(12, sale.Price.Value);
            // The answer is set before the click, so the request the click sends gets this answer.
            SignedInSession.SetNextAnswer("HeroManager.SellMaterial", "{'.s':12}");
            var sent = JObject.Parse(FormSteps.Sent("HeroManager.SellMaterial", sale.OnSellMaterialClick).Body)["o"];

            // The request body carries the material type, the grade and the count to sell, which
            // is 4 rather than the 5 owned.
            Assert.Equal(new[] { Scrap, 1, 4 }, new[] { "m", "g", "c" }.Select(k => (int)sent[k]));
            SignedInSession.StepUntil(() => AppViewModel.Popups.OpenedPopupType == null, "the sale popup to close");
            // 5 − 4 = 1 piece of grade 1 is left, and the silver grows by the price that was
            // shown.
            Assert.Equal(1, ReadUser(user => user.Hero.HeroData.CraftMaterials.MaterialGradesByType[Scrap][1]));
            Assert.Equal(silver + 12, ReadUser(user => user.Resources.Raw.Silver));
        }

        [Fact]
        public void MergingMaterialsTurnsFourOfAGradeIntoOneOfTheNext()
        {
            // The state MaterialInfoContext.OnMergeButtonClick opens the popup with.
            var merge = OpenPopup<MergeMaterialsPopupContext>(AppViewModel.Popups, PopupType.MergeMaterialsPopup, new MergeMaterialsPopupContext.State
            {
                Data = new MaterialItemData { TypeId = Scrap, Grade = 1, Count = 5 }
            });

            Assert.Equal("Scrap", merge.MaterialName.Value);
            // Four grade-1 slots feed the main slot, which shows the next grade up, 2.
            Assert.Equal(new[] { 1, 1, 1, 1, 2 }, new[] { merge.Material1, merge.Material2, merge.Material3, merge.Material4, merge.MainMaterial }.Select(m => m.Grade.Value));
            SignedInSession.SetNextAnswer("HeroManager.UpgradeMaterial", "7");
            var sent = JObject.Parse(FormSteps.Sent("HeroManager.UpgradeMaterial", merge.OnMergeButtonClick).Body)["o"];

            Assert.Equal(new[] { Scrap, 1, 4 }, new[] { "m", "g", "c" }.Select(k => (int)sent[k]));
            // The source label drops from 5 to 1 once the answer is applied, and that is what
            // marks the merge as done.
            SignedInSession.StepUntil(() => merge.SourceCountLabel.Value == "1", "the merge to be done");
            // Grades 1 and 2 after the merge: 5 − 4 = 1 piece is left of grade 1, and 0 + 1 = 1
            // piece is now of grade 2.
            Assert.Equal(new[] { 1, 1 }, ReadUser(user => user.Hero.HeroData.CraftMaterials.MaterialGradesByType[Scrap].Skip(1).Take(2).ToArray()));
        }

        [Fact]
        public void TheMaterialsSourcesLeadToTheDepositorysChests()
        {
            // MaterialsFormContext opens the sources with no state.
            var sources = OpenPopup<HeroGetMaterialsPopupContext>(AppViewModel.Popups, PopupType.HeroGetMaterialsPopup);

            // The chests button opens the depository on its Others tab and closes the sources
            // popup, as the two asserts below check.
            var depository = OpenFormBy<DepositoryContext>(FormType.DepositoryForm, sources.OnChestsClick);

            Assert.Equal((int)DepositoryContext.Tab.Others, depository.TabIndex.Value);
            Assert.Null(AppViewModel.Popups.OpenedPopupType);
        }

        [Fact]
        public void TheHerosExperienceRaisedPastItsLevelOpensTheLevelUpPopupOnce()
        {
            var levelUp = OpenPopupOnceBy<HeroLevelUpContext>(AppViewModel.Alerts, PopupType.HeroLevelUpPopup, () =>
            {
                using (var user = AppModel.EditUser())
                {
                    // Adds just the experience between the hero's current experience and the total
                    // listed for its current level, so the experience lands exactly on that total;
                    // the alert is then expected to show level 2.
                    user.Hero.ChangeExperience(StaticData.Current.HeroData.HeroLevelInfoByLevel[user.Hero.Level].ExperiencePointsTotal - user.Hero.HeroData.Experience, user.EntityEffects);
                }
            });

            Assert.EndsWith(" 2", levelUp.Level.Value);
        }

        [Fact]
        public void AMergeAnsweredWithExperiencePastTheLastLevelsTotalStopsTheHeroAtTheLastLevel()
        {
            var merge = OpenPopup<MergeMaterialsPopupContext>(AppViewModel.Popups, PopupType.MergeMaterialsPopup, new MergeMaterialsPopupContext.State
            {
                Data = new MaterialItemData { TypeId = Scrap, Grade = 1, Count = 5 }
            });
            // The last entry of the level table is read inside the session, where the static data
            // lives.
            var last = SignedInSession.Run(() => StaticData.Current.HeroData.HeroLevelInfoByLevel.Values.Last());
            // The answer gives 50 more experience than the last level's total, so the hero's level
            // has to stop at that last level instead of going past it.
            SignedInSession.SetNextAnswer("HeroManager.UpgradeMaterial", (last.ExperiencePointsTotal + 50).ToString());

            OpenPopupOnceBy<HeroLevelUpContext>(AppViewModel.Alerts, PopupType.HeroLevelUpPopup, merge.OnMergeButtonClick);

            Assert.Equal(last.Level, ReadUser(user => user.Hero.Level));
        }

        [Fact]
        public void ASilverResurrectionAnsweredWithAFullRefreshOpensTheLossesPopupListingThem()
        {
            // The hero starts dead, so the InSector state asserted at the end can only come from
            // the user that the server sends back.
            EditUser(user => user.Hero.ChangeStatus(HeroState.Dead));
            // MyHeroTabContext.OnResurrectClick opens it with no state.
            var resurrect = OpenPopup<HeroResurrectPopupContext>(AppViewModel.Popups, PopupType.HeroResurrectPopup);
            // The game server sends the user back whole, as it keeps it: the hero alive.
            SignedInSession.Servers.Game.SetNextAnswer("HeroManager.ResurrectHero", "{'ll':{'7101':1},'sp':1,'xp':40}", SignedInSession.Account.User.GameData.ToJsonStr(false));

            // Clicks the silver button by its name and waits for the losses popup that the
            // resurrection's answer opens.
            var losses = OpenPopupBy<HeroResurrectionLossesContext>(AppViewModel.Popups, PopupType.HeroResurrectionLossesPopup, FormSteps.Click(resurrect, "ResurrectBySilver"));

            // The silver path sends false under that key in the request body.
            Assert.False((bool)JObject.Parse(SignedInSession.LastCall("HeroManager.ResurrectHero").Body)["o"]["ig"]);
            // A line for the lost experience, one for the lost skill points and one for the lost skill.
            Assert.Equal(new[] { HeroResurrectionLossesItemContext.LossType.Experience, HeroResurrectionLossesItemContext.LossType.SkillPoints, HeroResurrectionLossesItemContext.LossType.SkillPoints }, losses.ExperienceLosses.Concat(losses.SkillsLosses).Select(l => (HeroResurrectionLossesItemContext.LossType)l.Type.Value));
            Assert.Equal(HeroState.InSector, ReadUser(user => user.Hero.State));
        }
    }
}
