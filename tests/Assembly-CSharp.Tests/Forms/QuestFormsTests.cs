/*
 * Tests the quest forms. They cover the quest list and its recommended quest, the progress text of
 * a troops quest, the quest details, a technology quest's link to the technology info, claiming a
 * reward of troops alone through an alert, the promo quests form and the daily quests form.
 * OpenQuest stores a quest and its state in the user's data and records the state in _states.
 * Dispose takes every recorded state off the user again. Tests that change troops or static data
 * restore them in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assembly_CSharp.Tests.Session;
using Assets.Model.Base;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Quests.Completions;
using Assets.Model.Base.Gameplay.Quests.Data;
using Assets.Model.Base.Gameplay.Static.Data;
using Assets.Model.Base.Gameplay.Troops;
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Forms.DailyQuests;
using Assets.ViewModel.Base.Forms.PromoQuests;
using Assets.ViewModel.Base.Forms.Questinfo;
using Assets.ViewModel.Base.Forms.Quests;
using Assets.ViewModel.Base.Forms.TechInfo;
using Assets.ViewModel.Base.Popups;
using Xunit;

namespace Assembly_CSharp.Tests.Forms
{
    public class QuestFormsTests : FormJobs
    {
        /// <summary>
        /// Every state opened by this test instance is kept here so Dispose can remove it from the
        /// user.
        /// </summary>
        private readonly List<QuestState> _states = new List<QuestState>();

        /// <summary>
        /// An opened quest of the user with its definition, as a sign-in or refresh brings them.
        /// </summary>
        private QuestState OpenQuest(Quest quest, QuestStateId stateId, DateTime? started = null)
        {
            // The quest is stored with an empty bonuses object.
            quest.Bonuses = new QuestBonuses();
            // The deadline is one hour after the start, so a start at 12:00 gives 13:00. With no
            // start time, the sum of a null DateTime? and a TimeSpan is null, so the deadline is
            // null as well.
            var state = new QuestState { QuestId = quest.Id, PrototypeId = quest.PrototypeId, StateId = stateId, TimeStarted = started, TimeDeadline = started + TimeSpan.FromHours(1) };
            EditUser(u =>
            {
                u.Quests.Update(new List<Quest> { quest });
                u.Quests.AddState(state);
            });
            _states.Add(state);
            return state;
        }

        public override void Dispose()
        {
            base.Dispose();
            // All recorded states are removed within a single edit of the user, after the base
            // cleanup has run.
            EditUser(u => _states.ForEach(u.Quests.RemoveState));
        }

        [Fact]
        public void TheQuestFormListsTheCompletedQuestsAsDoneAndRecommendsTheOneInProgress()
        {
            // A weight of -1 makes this the lightest quest in progress, which is what makes it the
            // recommended quest.
            OpenQuest(new Quest { Id = 8101, PrototypeId = 8101, Name = new LocalizedText { Value = "Build" }, Group = QuestGroup.Construction, Weight = -1 }, QuestStateId.InProgress);
            OpenQuest(new Quest { Id = 8102, PrototypeId = 8102, Name = new LocalizedText { Value = "Win" }, Group = QuestGroup.Military }, QuestStateId.Completed);

            var quests = OpenForm<QuestsContextTdr>(FormType.QuestForm);

            var groups = quests.QuestGroups.ToList();
            // The first group lists only the completed quest 8102, and that quest is shown as
            // done.
            Assert.Equal(new[] { 8102 }, groups[0].QuestItems.Select(q => q.Prototype.Value));
            Assert.True(groups[0].QuestItems.Single().IsCompleted.Value);
            // The lightest one in progress is the recommended one, out of its group.
            Assert.Equal("Build", quests.RecommendedQuest.Title.Value);
            // The recommended quest is taken out of its group, so 8101 must be absent from the
            // group at index 2.
            Assert.DoesNotContain(8101, groups[2].QuestItems.Select(q => q.Prototype.Value));
        }

        [Fact]
        public void ATroopsQuestThatIsNotStrictCountsTheGoldTroopsOfItsTypeToo()
        {
            EditUser(u =>
            {
                // The user gets 3 plain and 2 gold infantry of the same type. The expected text
                // adds them up, which gives "5 / 1000" when nothing else is stored.
                u.Troops.AddTroops((int)TroopsTypeId.InfantryUnit1, 3);
                u.Troops.AddTroops((int)TroopsTypeId.InfantryUnit1Gold, 2);
            });
            try
            {
                var shown = ReadUser(u =>
                {
                    float progress;
                    string text;
                    double? left;
                    // The completion asks for 1000 troops of the plain infantry type.
                    var quest = new QuestCompletion { ByTroops = new QuestCompletionByTroops { TroopsTypeId = TroopsTypeId.InfantryUnit1, CountRequired = 1000, CountBuilt = -1 } };
                    u.Troops.GetTroopsQuestImplProgress(quest, out progress, out text, out left);
                    // The expected text is built from the stored counts instead of a fixed 5, so
                    // troops already held by the user are counted on both sides of the comparison.
                    return new[] { (u.Troops.Get().Get(TroopsTypeId.InfantryUnit1) + u.Troops.Get().Get(TroopsTypeId.InfantryUnit1Gold)) + " / 1000", text };
                });

                Assert.Equal(shown[0], shown[1]);
            }
            finally
            {
                EditUser(u =>
                {
                    // Exactly the troops added above are removed, even when the assertion failed.
                    u.Troops.RemoveTroops(new Troops(TroopsTypeId.InfantryUnit1, 3));
                    u.Troops.RemoveTroops(new Troops(TroopsTypeId.InfantryUnit1Gold, 2));
                });
            }
        }

        [Fact]
        public void TheQuestDetailsShowTheQuestsTitleAndState()
        {
            var state = OpenQuest(new Quest { Id = 8103, PrototypeId = 8103, Name = new LocalizedText { Value = "Train" }, Group = QuestGroup.Military }, QuestStateId.InProgress);

            // The details state is built from the stored quest state and the prototype id 8103.
            var details = OpenForm<QuestDetailsContext>(FormType.QuestDetailsForm, new QuestDetailsContext.State(state, 8103));

            Assert.Equal("Train", details.Title.Value);
            Assert.False(details.IsCompleted.Value);
        }

        [Fact]
        public void ATechnologyQuestsGoToButtonOpensTheTechnologysInfo()
        {
            var quest = new Quest { Id = 8106, PrototypeId = 8106, Name = new LocalizedText { Value = "Research" }, Group = QuestGroup.Military };
            var state = OpenQuest(quest, QuestStateId.InProgress);
            var details = new TechnologyQuestContext();
            SignedInSession.Run(() =>
            {
                using (var user = AppModel.ReadUser())
                {
                    // BaseSet binds the context to the number 1050, the quest, and the state
                    // through a UserRef over the user read in this using block.
                    details.BaseSet(1050, new UserRef<QuestState>(user, state), quest);
                }
            });

            var info = OpenFormBy<TechInfoContext>(FormType.TechnologyInfoForm, details.OnTransferClick);

            Assert.Equal("Tactics", info.TitleText.Value);
        }

        [Fact]
        public void ARewardOfTroopsAloneIsClaimedOnTheTroopsAlertsYes()
        {
            var state = OpenQuest(new Quest { Id = 8105, PrototypeId = 8105, Name = new LocalizedText { Value = "Recruit" }, Group = QuestGroup.Military }, QuestStateId.Completed);
            // The reward is set to five troops of the first infantry type and nothing else, which
            // is the case where claiming goes through an alert.
            EditUser(u => state.Bonuses = new QuestBonuses { Troops = new Troops { CountByType = new Dictionary<int, long> { { (int)TroopsTypeId.InfantryUnit1, 5 } } } });
            var details = OpenForm<QuestDetailsContext>(FormType.QuestDetailsForm, new QuestDetailsContext.State(state, 8105));

            // The claim handler is called by its name through Click, and the alert it raises is
            // captured from the alerts.
            var alert = OpenPopupBy<AlertPopupContext>(AppViewModel.Alerts, PopupType.AlertPopup, FormSteps.Click(details, "OnClaimRewards"));

            // Yes is the alert's first button.
            Assert.Contains("8105", FormSteps.Sent("CloseQuest", alert.Buttons.First().OnClick).Body);
        }

        [Fact]
        public void ThePromoQuestsFormOpensTheFirstPromotionsTab()
        {
            OpenQuest(new Quest { Id = 8104, PrototypeId = 8104, Name = new LocalizedText { Value = "Promo" }, Group = QuestGroup.Promotion }, QuestStateId.InProgress);

            var promos = OpenForm<PromoQuestsContext>(FormType.PromoQuestsForm);

            Assert.True(promos.PromoQuestsPresent.Value);
            // The single promo quest must give one tab and fill the quest name and progress flag
            // from that quest.
            Assert.Equal(1, promos.PromoTabItems.Count());
            Assert.Equal("Promo", promos.QuestName.Value);
            Assert.True(promos.IsQuestInProgress.Value);
        }

        [Fact]
        public void TheDailyQuestsFormListsThePersonalDailiesAndCountsTheCompletedOnes()
        {
            // The static values replaced below are saved here so the finally block can put them
            // back on the shared static data.
            double[] hours = null, prices = null;
            StaticDailyQuestData daily = null;
            EditStatic(s =>
            {
                hours = s.InstantObjectHours;
                prices = s.InstantObjectPricePerHour;
                // An hour of a boost costs 10 gold.
                s.InstantObjectHours = new double[] { 0, 10 };
                s.InstantObjectPricePerHour = new double[] { 10, 10 };
                daily = s.DailyQuestData;
                // The replacement daily data holds two daily descriptions, with quest ids 5 and 6,
                // and no daily types.
                s.DailyQuestData = new StaticDailyQuestData
                {
                RefreshesNumberPerDay = 3,
                RefreshDelayHours = 4,
                DailyQuestTypes = new List<DailyQuestType>(),
                QuestDescriptions = new List<DailyQuestDescription> { new DailyQuestDescription { QuestId = 5, Kind = DailyQuestKind.Daily }, new DailyQuestDescription { QuestId = 6, Kind = DailyQuestKind.Daily } }
                };
            });
            try
            {
                // Only the first quest gets a start time, which gives it a deadline one hour
                // ahead. The second quest is stored as completed.
                OpenQuest(new Quest { Id = 180005, PrototypeId = 180005, CategoryId = QuestCategoryId.Daily }, QuestStateId.InProgress, DateTime.UtcNow);
                OpenQuest(new Quest { Id = 180006, PrototypeId = 180006, CategoryId = QuestCategoryId.Daily }, QuestStateId.Completed);

                var dailies = OpenForm<DailyQuestsContext>(FormType.DailyQuestsForm);

                // Both stored dailies are listed. One is completed, so the count is 1 and the
                // limit is not reached. The time text must not be empty.
                Assert.Equal(2, dailies.PersonalItems.Count());
                Assert.Equal(1, dailies.CompletedPersonalQuestsCount.Value);
                Assert.False(dailies.IsCompletedQuestsLimitReached.Value);
                Assert.NotEmpty(dailies.Time.Value);
            }
            finally
            {
                EditStatic(s =>
                {
                    // The saved daily data and boost tables are restored even when an assertion
                    // failed.
                    s.DailyQuestData = daily;
                    s.InstantObjectHours = hours;
                    s.InstantObjectPricePerHour = prices;
                });
            }
        }
    }
}
