/*
 * Tests how wizard conditions and steps behave. On builds a WizardCondition with one event of a
 * given type and a list of int states, and Form builds a FormEvent with no inner state. The first
 * test checks which events a condition accepts. The second drives a Wizard from its start
 * condition through two steps. Each accepted event moves RunningStep forward until it becomes
 * null, after which the wizard will not start again.
 */
using System.Collections.Generic;
using Assets.ViewModel.Base;
using Assets.Views.Base.Wizard2;
using Xunit;

namespace Assembly_CSharp.Tests.Views
{
    public class WizardTests
    {
        private static WizardCondition On(EventType type, params int[] states)
        {
            return new WizardCondition
            {
                Events = new List<WizardConditionEvent> { new WizardConditionEvent { Type = type, States = new List<int>(states) } }
            };
        }

        private static FormEvent Form(UiState state, FormType type)
        {
            return new FormEvent { ActivityState = state, Type = type, FormInnerState = FormInnerStates.None };
        }

        [Fact]
        public void ConditionMatchesItsEventTypeAndTheListedStatesOnly()
        {
            // The states mix UiState and FormType values cast to int, and the asserts below show
            // that an event must match both of them.
            var questOpened = On(EventType.FormChanged, (int) UiState.Opened, (int) FormType.QuestForm);

            Assert.True(questOpened.AppliesTo(Form(UiState.Opened, FormType.QuestForm)));
            Assert.False(questOpened.AppliesTo(Form(UiState.Closed, FormType.QuestForm)));
            Assert.False(questOpened.AppliesTo(Form(UiState.Opened, FormType.HeroForm)));
            // The same numbers in another kind of event do not count.
            Assert.False(questOpened.AppliesTo(new PopupEvent { ActivityState = UiState.Opened, Type = (PopupType) (int) FormType.QuestForm }));
            // A condition listing no states takes every event of its type.
            Assert.True(On(EventType.UnitsChanged).AppliesTo(new UnitsEvent()));
            // Without events a condition never applies, and an empty requirement list fails a
            // strong match.
            Assert.False(new WizardCondition().AppliesTo(new UnitsEvent()));
            Assert.False(questOpened.RequirementsStrongMatch());
        }

        [Fact]
        public void WizardStartsOnItsEventAndRunsItsStepsOnceInOrder()
        {
            // Steps run in list order, and only the running step's FinishCondition is checked
            // against each event.
            var wizard = new Wizard
            {
                StartCondition = On(EventType.SceneLoaded, (int) SceneId.Sector),
                Steps = new List<WizardStep>
                {
                    new WizardStep { Id = "SectorOpenQuests", FinishCondition = On(EventType.FormChanged, (int) UiState.Opened, (int) FormType.QuestForm) },
                    new WizardStep { Id = "QuestsClaimReward", FinishCondition = On(EventType.FormChanged, (int) UiState.Closed, (int) FormType.QuestForm) }
                }
            };

            // A scene load for Map does not meet the Sector start condition, so TryStart returns
            // false and the wizard stays unstarted.
            Assert.False(wizard.TryStart(new SceneLoadedEvent { LoadedScene = SceneId.Map }));
            Assert.True(wizard.TryStart(new SceneLoadedEvent { LoadedScene = SceneId.Sector }));
            Assert.Equal("SectorOpenQuests", wizard.RunningStep.Id);

            // This closed event would match only the second step, not the running one, so it is
            // ignored and RunningStep stays on SectorOpenQuests.
            Assert.False(wizard.OnEvent(Form(UiState.Closed, FormType.QuestForm)));
            Assert.True(wizard.OnEvent(Form(UiState.Opened, FormType.QuestForm)));
            Assert.Equal("QuestsClaimReward", wizard.RunningStep.Id);

            Assert.True(wizard.OnEvent(Form(UiState.Closed, FormType.QuestForm)));
            Assert.Null(wizard.RunningStep);
            // A finished wizard does not run again.
            Assert.False(wizard.TryStart(new SceneLoadedEvent { LoadedScene = SceneId.Sector }));
        }
    }
}
