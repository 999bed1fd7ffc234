/*
 * View model for a location quest's info form. Set stores the quest through the base class as a
 * non-achievement quest and hides the quest actions and the eagle nest button; the base Refresh
 * then fills the display, and this class's CheckForComplition adjusts it for completed quests.
 * OnReportClick looks for a military adviser battle report about a location of a level kept in
 * local settings. It opens that report, or falls back to the advisers form. OnOpenEagleNest opens
 * the radar form on its locations tab.
 */
using System;
using Assets.Model.Base;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Forms.CommandCenter.Locations;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay.Messages.Data;
using Assets.Model.Base.Gameplay.Quests.Data;
using System.Linq;
using Assets.Model.Base.Gameplay.Raids.Data;
using Assets.ViewModel.Base.Common.Navigation;
using Assets.ViewModel.Base.Forms.Advisers;
using Assets.ViewModel.Base.Forms.Radar;

namespace Assets.ViewModel.Base.Forms.Questinfo
{
    public class LocationsQuestContext : QuestBaseContext
    {
        #region Public Fields

        public readonly Collection<LocationItemContext> QuestLocations = new Collection<LocationItemContext>();
        public readonly BoolProperty ShowOpenEagleNestButton = new BoolProperty();

        #endregion

        #region Public Methods

        public LocationsQuestContext()
        {
        }


        /// <summary>
        /// Must run before the context is refreshed, because the base Refresh reads the quest and
        /// state stored by BaseSet. The flag false makes QuestIsAchievement false. This overload
        /// leaves the scene object type untouched, so it stays null on a fresh instance.
        /// </summary>
        public void Set(UserReadContext user, int locationLevel, UserRef<QuestState> questState, Quest quest)
        {
            BaseSet(questState, quest, false);
            // Starts hidden; CheckForComplition turns it back on for quests in the New or
            // InProgress state.
            ShowQuestActions.Set(false);

            ShowOpenEagleNestButton.Set(false);

            var state = CurrentQuestState.Get(user);

            if (state.StateId == QuestStateId.Completed)
            {
                return;
            }

            if (user.Raids == null || user.Raids.Locations == null)
            {
                return;
            }
        }


        /// <summary>
        /// Replaces the base subscription without calling it. It listens to QuestStateChanged
        /// without passing the state, and it does not enable normalized ticks, so
        /// RefreshOnNormalized is not driven from here.
        /// </summary>
        protected override void Subscribe(UserReadContext user)
        {
            Subscriber.Enable(user.Quests.QuestStateChanged);
        }


        protected override void Refresh(UserReadContext user)
        {
            base.Refresh(user);
            // Order matters: base.Refresh sets DescriptionText from the intro or main text, and
            // this call then overwrites it with OutroText for completed quests. Swapped, the intro
            // text would win.
            CheckForComplition(user, CurrentQuestState.Get(user));
        }


        public override void CheckForComplition(UserReadContext user, QuestState questState)
        {
            base.CheckForComplition(user, questState);
            if (questState == null)
            {
                return;
            }

            if (questState.StateId == QuestStateId.Completed)
            {
                // A completed quest that the quest model reports as failed shows Completed false;
                // only a completed, non-failed quest shows true.
                Completed.Set(!user.Quests.IsFailed(questState));
                DescriptionText.Set(CurrentQuest.OutroText);
            }
        }


        public void OnReportClick()
        {
            long? goToMessageId = null;

            using (var userContext = AppModel.ReadUser())
            {
                // The level comes from a string in the local settings converted to int. A missing
                // or non-numeric value is not handled here.
                int lastInfectedLocationLevel = int.Parse(AppModel.Settings.Local.GetString("QuestInfectedLocationLevel"));
                // Matches every raid location whose Level equals the stored level; there may be
                // none, one or several.
                var lastInfectedLocations = userContext.Raids.Locations.Where(r => r.Level == lastInfectedLocationLevel);
                
                foreach (var location in lastInfectedLocations)
                {
                    // For each matching location in order, takes the first military report whose
                    // battle result names that location's id as SectorUserId. The loop stops at
                    // the first location that has such a report.
                    var message = userContext.Messages
                        .GetAdviserReports(AdviserTypeId.Military)
                        .Where(m => m.Body.BattleResult != null)
                        .FirstOrDefault(r => r.Body.BattleResult.SectorUserId == location.Id);

                    if (message != null)
                    {
                        goToMessageId = message.Header.Id;
                        break;
                    }
                }
            }

            // The id is copied out so the form opens after the read context is disposed. With no
            // matching location or report, the advisers form opens on its military reports tab
            // instead.
            if (goToMessageId.HasValue)
            {
                AppViewModel.Forms.Open(FormType.BattleResultReportForm, new BattleResultContext.State
                {
                   MessageId = goToMessageId.Value
                });
            }
            else
            {
                AppViewModel.Forms.Open(FormType.AdvisersForm, new AdvisersContext.State
                {
                    Tab = AdvisersContext.Tabs.MilitaryReports
                });
            }
        }


        public void OnOpenEagleNest()
        {
            AppViewModel.Forms.Open(FormType.RadarForm, new RadarContext.State
            {
                TabToOpen = RadarContext.Tab.RadarLocations
            });
        }

        #endregion

        public enum LocationType
        {
            Raid,
            Resource,
        }

    }
}
