/*
 * Opens the wonder's forms through the signed-in session and checks their view model values and
 * the calls they send. Server answers are queued with Answer as JSON in single quotes, and some
 * notes are cached first by running their commands. WonderBonuses swaps in known static wonder
 * bonuses and returns a Restore that puts the previous data back on Dispose, so those tests wrap
 * their work in using blocks. The tests that need the user's own alliance first push the alliance
 * wrapper's private refresh time field to int.MaxValue through reflection, then open an
 * OwnAlliance scope. Tests that change the user's prices or losses undo them in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Assembly_CSharp.Tests.Commands.Alliances;
using Assembly_CSharp.Tests.Session;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Gameplay.Alliances;
using Assets.Model.Base.Gameplay.Alliances.Notes;
using Assets.Model.Base.Gameplay.EntityEffects.Data;
using Assets.Model.Base.Gameplay.Locations;
using Assets.Model.Base.Gameplay.Locations.Notes;
using Assets.Model.Base.Gameplay.Locations.Wonder;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Static.Data;
using Assets.Model.Base.Gameplay.Troops;
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Forms.Wonder;
using Xunit;
using static Assembly_CSharp.Tests.Commands.Alliances.AllianceCalls;

namespace Assembly_CSharp.Tests.Forms
{
    /// <summary>
    /// The wonder's forms: its holder, the tournament's bonuses and alliances to pick, and the
    /// alliance's tournament logo.
    /// </summary>
    public class WonderFormsTests : FormJobs
    {
        /// <summary>
        /// The static data's wonder bonuses (the stand-in's static data has none) while the scope
        /// lasts: 1 and 2 and 4 positive, 3 negative.
        /// </summary>
        private static IDisposable WonderBonuses()
        {
            // The current wonder data is read in the session's run and kept, to be put back when
            // the scope ends.
            var kept = SignedInSession.Run(() => StaticData.Current.WonderData);
            var data = new StaticWonderData { Bonuses = new List<WonderBonus>() };
            // Four bonuses, ids 1 to 4: Rally, Forge and Harvest positive, Plague negative, with
            // no effects and fixed names for the assertions to compare.
            foreach (var (id, name, kind) in new[] { (1, "Rally", WonderBonusKind.Positive), (2, "Forge", WonderBonusKind.Positive), (3, "Plague", WonderBonusKind.Negative), (4, "Harvest", WonderBonusKind.Positive) })
            {
                data.Bonuses.Add(new WonderBonus { Id = id, Kind = kind, Name = new LocalizedText { Value = name }, Effects = new List<EntityStatEffect>() });
            }
            EditStatic(s => s.WonderData = data);
            // Disposing the result runs the edit back, so a using block restores the data even if
            // an assertion throws.
            return new Restore(() => EditStatic(s => s.WonderData = kept));
        }

        /// <summary>
        /// Runs the given action on Dispose; nothing guards against a second Dispose, which would
        /// run it again.
        /// </summary>
        private sealed class Restore : IDisposable
        {
            private readonly Action _restore;

            public Restore(Action restore)
            {
                _restore = restore;
            }

            public void Dispose()
            {
                _restore();
            }
        }

        [Fact]
        public void TheWonderInfoFormShowsTheHoldingAllianceAndItsLeader()
        {
            // Wonder 7090 is held by alliance 8290, whose note below names leader 8990, whose user
            // note gives the name; the form follows this chain.
            Answer("GetLocationNotes", "[{'i':7090,'a':'Spire','c':8290,'.w':{'st':0}}]");
            // Running the command caches the location's note before the form opens; Execute
            // reports success.
            Assert.True(SignedInSession.Execute(() => new GetLocationNotesCmd(new List<long> { 7090 })));
            Answer("GetAllianceNotes", "[{'i':8290,'g':0,'f':'1_2_3','a':'Herons','o':8990,'e':1}]");
            Answer("GetUserNotes", "{'z':[{'i':8990,'n':'Heron King'}]}");

            var wonder = OpenForm<WonderInfoContext>(FormType.WonderInfoForm, new WonderInfoContext.State { TabToOpen = WonderInfoContext.Tab.Info, WonderId = 7090 });

            // The alliance and user notes are fetched after the form opens, so the test steps
            // until the leader's name arrives.
            SignedInSession.StepUntil(() => wonder.InfoTab.OwnerAllianceLeader.Value == "Heron King", "the leader's name");
            Assert.True(wonder.InfoTab.HasOwner.Value);
            Assert.Equal("Herons", wonder.InfoTab.OwnerAlliance.Value);
        }

        [Fact]
        public void TheBonusesTabSetToAnotherWonderShowsThatWondersBonuses()
        {
            // Forces the user's own alliance to load, as the logo test below explains.
            Edit(u => typeof(AllianceWrapper).GetField("_allianceRefreshTimeMs", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(u.Alliance, int.MaxValue));
            using (new OwnAlliance())
            using (WonderBonuses())
            {
                // Wonder 7091 gives alliance 8290 bonus 1 (Rally); wonder 7092 has wonder data
                // with no bonuses.
                EditUser(u => u.Locations.UpdateLocations(new List<Location>
                {
                    new Location { Id = 7091, GameData = new LocationGameData { OccupantAllianceId = 8290, WonderData = new LocationWonderData { Bonuses = new Dictionary<long, int> { { 8290, 1 } } } } },
                    new Location { Id = 7092, GameData = new LocationGameData { OccupantAllianceId = 8291, WonderData = new LocationWonderData() } }
                }));
                var wonder = OpenForm<WonderInfoContext>(FormType.WonderInfoForm, new WonderInfoContext.State { TabToOpen = WonderInfoContext.Tab.Bonuses, WonderId = 7091 });
                Assert.False(wonder.BonusesTab.OwnerBonus.BonusIsEmpty.Value);

                // Set and the refresh run in one session run, so the tab already shows 7092's
                // state when the assertion reads it.
                SignedInSession.Run(() => { wonder.BonusesTab.Set(7092); AppViewModel.RefreshQueue.Refresh(); });

                Assert.True(wonder.BonusesTab.OwnerBonus.BonusIsEmpty.Value);
            }
        }

        [Fact]
        public void TheBonusesTabOpensWithEmptySlotsForACachedLocationWithoutWonderData()
        {
            // The location's note, made from it, has no wonder part, so there is no wonder note.
            EditUser(u => u.Locations.UpdateLocations(new List<Location> { new Location { Id = 7093, GameData = new LocationGameData { OccupantAllianceId = 8290 } } }));

            // The form opens for a location that is known only from the user's cached locations.
            var wonder = OpenForm<WonderInfoContext>(FormType.WonderInfoForm, new WonderInfoContext.State { TabToOpen = WonderInfoContext.Tab.Bonuses, WonderId = 7093 });

            Assert.True(wonder.BonusesTab.OwnerBonus.BonusIsEmpty.Value);
        }

        [Fact]
        public void TheBonusesTabSkipsABonusThatTheStaticDataDoesNotKnow()
        {
            Edit(u => typeof(AllianceWrapper).GetField("_allianceRefreshTimeMs", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(u.Alliance, int.MaxValue));
            using (new OwnAlliance())
            using (WonderBonuses())
            {
                // Wonder 7094 holds three entries: 8290 gets bonus 1, 8291 gets 9, which the
                // static data lacks, and 8292 gets 3, the negative Plague.
                EditUser(u => u.Locations.UpdateLocations(new List<Location>
                {
                    new Location { Id = 7094, GameData = new LocationGameData { OccupantAllianceId = 8290, WonderData = new LocationWonderData { Bonuses = new Dictionary<long, int> { { 8290, 1 }, { 8291, 9 }, { 8292, 3 } } } } }
                }));

                var wonder = OpenForm<WonderInfoContext>(FormType.WonderInfoForm, new WonderInfoContext.State { TabToOpen = WonderInfoContext.Tab.Bonuses, WonderId = 7094 });

                // The unknown bonus 9 fills no slot, so the first positive slot stays empty, while
                // Plague fills the first negative one.
                Assert.True(wonder.BonusesTab.FirstPositiveBonus.BonusIsEmpty.Value);
                Assert.False(wonder.BonusesTab.FirstNegativeBonus.BonusIsEmpty.Value);
            }
        }

        [Fact]
        public void TheBonusPickerOffersTheUnusedBonusesOfTheSlotsKindAndAnswersThePick()
        {
            using (WonderBonuses())
            {
                var answers = new List<(int, int)>();
                // Bonus 1 is already in use, and the picker is for positive slot 2.
                var select = OpenForm<WonderBonusSelectContext>(FormType.WonderBonusSelectForm, new WonderBonusSelectContext.State
                {
                    BonusesInUse = new List<int> { 1 },
                    OnAnswer = (position, id) => answers.Add((position, id)),
                    Position = 2,
                    IsPositive = true
                });

                // Of the positive bonuses 1, 2 and 4, bonus 1 is used, leaving Forge and Harvest
                // in static order.
                Assert.Equal(new[] { "Forge", "Harvest" }, select.Items.Select(i => i.Bonus.BonusName.Value));
                // The first offered item starts selected.
                Assert.True(select.Items.First().ItemSelected.Value);
                SignedInSession.Run(() =>
                {
                    // Picking Harvest, the last item, then choosing, answers with slot 2 and bonus
                    // 4.
                    select.Items.Last().OnClickCallback();
                    select.OnChooseButtonClicked();
                });

                // The single entry shows that OnAnswer ran once, with the slot position and the
                // bonus id.
                Assert.Equal(new[] { (2, 4) }, answers);
            }
        }

        [Fact]
        public void TheBonusViewListsEveryBonusWithItsKind()
        {
            using (WonderBonuses())
            {
                var view = OpenForm<WonderBonusViewContext>(FormType.WonderBonusViewForm);

                // Every bonus, in static order, with Plague the only negative.
                Assert.Equal(new[] { "Rally", "Forge", "Plague", "Harvest" }, view.Items.Select(i => i.Bonus.BonusName.Value));
                Assert.Equal(new[] { true, true, false, true }, view.Items.Select(i => i.IsPositive.Value));
            }
        }

        [Fact]
        public void TheAlliancePickerOffersTheRankedAlliancesHoldingTowersThatNoOtherSlotUses()
        {
            // Three alliance notes are cached, then the ranking puts 8293 first at 90, 8291 at 70
            // and 8292 at 50.
            Answer("GetAllianceNotes", "[{'i':8291,'g':0,'f':'1_2_3','a':'Ibis','e':2},{'i':8292,'g':0,'f':'1_2_3','a':'Egrets','e':0},{'i':8293,'g':0,'f':'1_2_3','a':'Storks','e':1}]");
            Assert.True(SignedInSession.Execute(() => new AllianceGetNotesCmd(new List<long> { 8291, 8292, 8293 })));
            Answer("Rating.GetTop", "{'t':[{'u':8293,'p':90},{'u':8291,'p':70},{'u':8292,'p':50}]}");
            var answers = new List<(int, long)>();

            var select = OpenForm<WonderAllianceSelectContext>(FormType.WonderAllianceSelectForm, new WonderAllianceSelectContext.State
            {
                AllianceInUse = new List<long> { 8293 },
                OnAnswer = (position, id) => answers.Add((position, id)),
                Position = 3
            });
            // The ranking arrives on a later frame; the overlay hides once it is shown.
            SignedInSession.StepUntil(() => !select.ShowOverlay.Value && select.Items.Count > 0, "the ranking");

            // 8293 is used by another slot and 8292 is also left out, so only 8291 is offered.
            Assert.Equal(new[] { 8291L }, select.Items.Select(i => i.AllianceId.Value));
            SignedInSession.Run(() =>
            {
                // The first choose, before any pick, adds no answer, as the single answer below
                // shows.
                select.OnChooseButtonClicked();
                select.Items.Single().OnClickCallback();
                select.OnChooseButtonClicked();
            });
            // Slot 3 is answered with the picked alliance 8291.
            Assert.Equal(new[] { (3, 8291L) }, answers);
        }

        [Fact]
        public void TheAlliancePickerAnswersThePickAfterTheListIsScrolled()
        {
            Answer("GetAllianceNotes", "[{'i':8294,'g':0,'f':'1_2_3','a':'Cranes','e':1}]");
            Assert.True(SignedInSession.Execute(() => new AllianceGetNotesCmd(new List<long> { 8294 })));
            Answer("Rating.GetTop", "{'t':[{'u':8294,'p':60}]}");
            var answers = new List<(int, long)>();
            var select = OpenForm<WonderAllianceSelectContext>(FormType.WonderAllianceSelectForm, new WonderAllianceSelectContext.State
            {
                AllianceInUse = new List<long>(),
                OnAnswer = (position, id) => answers.Add((position, id)),
                Position = 1
            });
            // Waits for the one-entry ranking as in the test above.
            SignedInSession.StepUntil(() => !select.ShowOverlay.Value && select.Items.Count > 0, "the ranking");

            // The player picks the alliance, scrolls to the end of the one-page ranking and chooses.
            SignedInSession.Run(() =>
            {
                select.Items.Single().OnClickCallback();
                // Scrolling to position 1, the end of the list, must not change which alliance is
                // picked.
                select.LastScrollPosition.Set(1);
                select.OnChooseButtonClicked();
            });
            // The pick survives the scroll: slot 1 gets 8294.
            Assert.Equal(new[] { (1, 8294L) }, answers);
        }

        [Fact]
        public void TheSuperHospitalsAttackingTabListsTheAttackingUnitsLostAtTheWonder()
        {
            // Troopers (attacking) and scouts (recon) lost at the wonder, revivable for an hour more
            // at a crystal each.
            var losses = new Troops();
            // Five units of type 1 and two of type 6 were lost.
            losses.CountByType[1] = 5;
            losses.CountByType[6] = 2;
            // The user's prices are kept so that the finally block can put them back.
            Dictionary<int, double> prices = null;
            EditUser(u =>
            {
                prices = u.Shop.GetResurrectionPrices();
                // Each type costs one crystal to revive.
                u.Shop.SetRessurectionPrices(new Dictionary<int, double> { { 1, 1 }, { 6, 1 } });
                // The losses expire an hour from now, so they still count when the form opens.
                u.Troops.WonderBattleLosses = new WonderTroopsLosses { TroopsLosses = new TroopsLosses { ExpirationDate = DateTime.UtcNow.AddHours(1), Losses = losses } };
            });
            try
            {
                var wonder = OpenForm<WonderInfoContext>(FormType.WonderInfoForm, new WonderInfoContext.State { TabToOpen = WonderInfoContext.Tab.SuperHospital, WonderId = 7090 });

                // Only type 1, the attacking troopers, is listed; the two recon scouts are not.
                Assert.Equal(new[] { 1 }, wonder.SuperHospitalTab.Units.Select(i => i.Sot.Id));
            }
            finally
            {
                // Restores the prices and clears the losses, so later tests see no wonder losses.
                EditUser(u =>
                {
                    u.Shop.SetRessurectionPrices(prices);
                    u.Troops.WonderBattleLosses = null;
                });
            }
        }

        [Fact]
        public void TheLogoPickerListsTheAvailableLogosAndSendsThePickedOne()
        {
            // An alliance is fetched at most once in 30 s: the wrapper forgets the last fetch of
            // another test's alliance, as a new run of the program, so that the user's own loads.
            Edit(u => typeof(AllianceWrapper).GetField("_allianceRefreshTimeMs", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(u.Alliance, int.MaxValue));
            // The user's own alliance stays set while the scope lasts.
            using (new OwnAlliance())
            {
                // Three logos are offered, in this order.
                Answer("Alliance.GetAvailableLogos", "['crane','heron','kite']");

                var logos = OpenForm<WonderAllianceLogoSelectContext>(FormType.WonderAllianceLogoSelectForm);
                // The logos arrive on a later frame.
                SignedInSession.StepUntil(() => logos.Items.Count == 3, "the logos");

                // The first logo starts selected.
                Assert.Equal(new[] { true, false, false }, logos.Items.Select(i => i.ItemSelected.Value));
                // The last settings call is kept, so that a new one can be told apart from it.
                var sent = SignedInSession.LastCall("Alliance.UpdateSettings");
                SignedInSession.Run(() =>
                {
                    // The second logo, heron, is picked and chosen.
                    logos.Items[1].OnClick();
                    logos.OnChooseButtonClicked();
                });
                SignedInSession.StepUntil(() => SignedInSession.LastCall("Alliance.UpdateSettings") != sent, "the settings to be sent");
                // The sent settings carry the picked logo name.
                Assert.Equal("heron", (string)Sent("Alliance.UpdateSettings")["o"][".f"]);
            }
        }
    }
}
