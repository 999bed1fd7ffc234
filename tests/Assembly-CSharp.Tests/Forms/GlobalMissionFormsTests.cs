/*
 * Adds a global mission quest and an in-progress state for it to the user. The test opens the
 * missions form as the bottom menu would, checks its texts, and follows the action button to the
 * details form. The state is kept in a field so that Dispose can remove it after the base
 * clean-up. A second test sets a scaled progress context on a quest with an empty bonus scale and
 * expects the no-progress text.
 */
using System;
using System.Collections.Generic;
using Assembly_CSharp.Tests.Session;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Gameplay.Quests.Completions;
using Assets.Model.Base.Gameplay.Quests.Data;
using Assets.Model.Base.Gameplay.Quests.GlobalMissions;
using Assets.ViewModel.Base;
using Assets.ViewModel.Base.Common;
using Assets.ViewModel.Base.Forms.GlobalMission;
using Xunit;
using static Assembly_CSharp.Tests.Forms.FormSteps;

namespace Assembly_CSharp.Tests.Forms
{
    /// <summary>
    /// The global missions of the user, and the details of the one in progress.
    /// </summary>
    public class GlobalMissionFormsTests : FormJobs
    {
        /// <summary>
        /// Stays null when a test adds no state, and Dispose then skips the removal.
        /// </summary>
        private QuestState _state;

        public override void Dispose()
        {
            base.Dispose();
            if (_state != null)
            {
                EditUser(u => u.Quests.RemoveState(_state));
            }
        }

        [Fact]
        public void TheMissionsFormShowsTheMissionInProgressAndOpensItsDetails()
        {
            // Every collection on the quest is set, even when empty. The label colour and bonus
            // name are the values checked below.
            var quest = new Quest
            {
                Id = 8201, PrototypeId = 8201, Name = new LocalizedText { Value = "Conquest" }, Group = QuestGroup.GlobalMission,
                GlobalMissionColor = new GlobalMissionColor { LabelsColor = "FF8800" }, GlobalMissionBonusName = new LocalizedText { Value = "Banner" },
                UiLeagueNamesById = new Dictionary<int, LocalizedText>(), GlobalMissionPointsPriceUi = new List<PointsPriceUi>(), GlobalMissionBonuses = new List<BonusScale>(), Bonuses = new QuestBonuses()
            };
            // A deadline one hour ahead keeps the details' timer above zero. The single completion
            // carries the global mission part.
            _state = new QuestState { QuestId = quest.Id, PrototypeId = quest.PrototypeId, StateId = QuestStateId.InProgress, TimeStarted = DateTime.UtcNow, TimeDeadline = DateTime.UtcNow.AddHours(1),
                Completions = new List<QuestCompletion> { new QuestCompletion { GlobalMission = new QuestCompletionGlobalMission() } } };
            EditUser(u =>
            {
                u.Quests.Update(new List<Quest> { quest });
                u.Quests.AddState(_state);
            });

            // As the bottom menu opens it.
            var missions = OpenForm<GlobalMissionContext>(FormType.GlobalMissionForm);

            Assert.Equal(1, missions.GlobalMissionTabItems.Count);
            Assert.Equal("Conquest", missions.QuestName.Value);
            Assert.True(missions.IsProgress.Value);
            Assert.False(missions.IsNew.Value);
            // The label colour wraps the bonus name in colour tags.
            Assert.Equal("[FF8800]Banner[-]", missions.ItemName.Value);

            // Click comes from FormSteps through the static import. It names the handler as a
            // string.
            var details = OpenFormBy<GlobalMissionDetailesContext>(FormType.GlobalMissionDetailesForm, Click(missions, "OnActionButtonPressed"));

            Assert.False(details.IsAllianceMission.Value);
            Assert.True(details.Timer.Value > 0);
        }

        [Fact]
        public void AMissionWithAnEmptyBonusScaleShowsNoProgress()
        {
            var quest = new Quest { GlobalMissionColor = new GlobalMissionColor(), PositiveComplitionBonus = new Dictionary<long, double>() };

            // Set returns the context, so its Progress can be read right away.
            var progress = SignedInSession.Run(() => new ScaledProgressContext().Set(quest, new QuestState()));

            Assert.Equal("NO PROGRESS", progress.Progress.Value);
        }
    }
}
