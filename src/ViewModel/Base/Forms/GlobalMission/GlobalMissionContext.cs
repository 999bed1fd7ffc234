/*
 * Drives the global missions form. It builds one tab per global mission quest state, tracks which
 * state is selected, and fills the form's bound properties with the selected mission's texts,
 * flags, timer, rating and progress. Refresh runs in a fixed order: it rebuilds the tab list,
 * checks the selected id against it, activates the matching tab, and only then refills the
 * selected mission's data. Clicking a tab goes through LoadGlobalMissionContentById, which changes
 * the selection and refills the data from a freshly read user. The action button either starts a
 * new quest and then opens details, or opens a details form keyed by the prototype id recorded
 * during the last refill.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Chat;
using Assets.Model.Base.Gameplay.Quests;
using Assets.Model.Base.Gameplay.Quests.Completions;
using Assets.Model.Base.Gameplay.Quests.Data;
using Assets.Model.Base.Gameplay.Quests.GlobalMissions;
using Assets.Model.Base.Gameplay.Ratings.GlobalMission;
using Assets.Model.Base.Network.GameServer;
using Assets.ViewModel.Base.Common;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Controls;
using Assets.ViewModel.Base.Forms.PromoQuests;

namespace Assets.ViewModel.Base.Forms.GlobalMission
{
    public class GlobalMissionContext : FormContext<GlobalMissionContext.State>
    {
        public class State
        {
            /// <summary>
            /// Copied into CanGoBack during Initialize.
            /// </summary>
            public bool NeedToGoBack;
        }

        /// <summary>
        /// The id each tab reports from GetQuestId is the value that _currentGlobalMissionStateId
        /// is compared against and that GetStateById is later called with.
        /// </summary>
        public readonly Collection<PromoQuestTabItemContext> GlobalMissionTabItems = new Collection<PromoQuestTabItemContext>();

        public readonly StringProperty QuestName = new StringProperty();
        public readonly StringProperty MainQuestIcon = new StringProperty();
        public readonly StringProperty QuestDescription = new StringProperty();
        public readonly StringProperty ItemName = new StringProperty();
        public readonly StringProperty MyRating = new StringProperty();
        public readonly StringProperty UserLeagueName = new StringProperty();
        public readonly StringProperty GMColor = new StringProperty();
        public readonly ScaledProgressContext Progress = new ScaledProgressContext();
        public readonly TrophyItemContext TrophyItem = new TrophyItemContext();
        public readonly StringProperty ButtonName = new StringProperty();
        public readonly BoolProperty IsNew = new BoolProperty();
        public readonly BoolProperty IsUpcoming = new BoolProperty();
        public readonly BoolProperty IsCompleted = new BoolProperty();
        public readonly BoolProperty IsProgress = new BoolProperty();
        /// <summary>
        /// Updated in RefreshOnNormalized; RefillGlobalMissionData does not touch it.
        /// </summary>
        public readonly BoolProperty IsCompletingState = new BoolProperty(false);
        public readonly BoolProperty IsRating = new BoolProperty();
        public readonly BoolProperty IsHybridAndNoAlly = new BoolProperty();
        public readonly BoolProperty UserCanNotTakePartInAllianceMission = new BoolProperty();
        public readonly BoolProperty UserPassedProbation = new BoolProperty();
        /// <summary>
        /// Holds the time to start for an upcoming mission and the time to deadline otherwise.
        /// </summary>
        public readonly DoubleProperty Timer = new DoubleProperty();

        /// <summary>
        /// Quest state id of the selected tab, and 0 when there are no tabs.
        /// CheckCurrentGlobalMission moves it to the first tab when it no longer matches any tab.
        /// </summary>
        private int _currentGlobalMissionStateId;
        /// <summary>
        /// Recorded by RefillGlobalMissionData and passed to the details forms. If a refill returns
        /// early, it keeps the value from the last mission that loaded.
        /// </summary>
        private int _currentGlobalMissionPrototypeId;
        /// <summary>
        /// Sort rank for the tab list: new missions first, then completed, in progress and
        /// upcoming. A state id missing from this map makes the lookup in RefreshGlobalMissionsList
        /// throw KeyNotFoundException.
        /// </summary>
        private static readonly Dictionary<QuestStateId, int> OrderMap = new Dictionary<QuestStateId, int>
            {
                { QuestStateId.New, 0 },
                { QuestStateId.Completed, 1 },
                { QuestStateId.InProgress, 2 },
                { QuestStateId.Upcoming, 3 }
            };

        protected override void Initialize(UserReadContext user)
        {
            base.Initialize(user);
            
            TitleText.SetLocalizedValue("forms-formGlobalMissions-title");

            CheckEmptyState();

            CanGoBack.Set(CurrentState.NeedToGoBack);
        }

        protected override void Subscribe(UserReadContext user)
        {
            // The predicate limits quest state change events to global mission states.
            // StatesChanged is subscribed without a filter.
            Subscriber.Enable(user.Quests.QuestStateChanged, (u, s) => u.Quests.IsGlobalMissionState(s));
            Subscriber.Enable(user.Quests.StatesChanged);
            Subscriber.EnableOnNormalized();
        }

        protected override void RefreshOnNormalized(UserReadContext user)
        {
            // Only the completing flag is re-read here. If the selected state no longer exists,
            // the flag keeps its previous value.
            var state = user.Quests.GetStateById(_currentGlobalMissionStateId);
            if (state == null) return;
            IsCompletingState.Set(state.IsCompleting);
        }

        protected override void Refresh(UserReadContext user)
        {
            // Order matters: the selection check needs the rebuilt tabs, activation needs the
            // checked id, and the refill reads the state by that id.
            RefreshGlobalMissionsList(user);
            CheckCurrentGlobalMission();
            ActivateCurrentTab();
            RefillGlobalMissionData(user);
        }

        private void RefreshGlobalMissionsList(UserReadContext user)
        {
            var globalMissionTabItems = new List<PromoQuestTabItemContext>();

            var globalMissionOurQuests = user.Quests.GetGlobalMissions();
            // Sorted by OrderMap rank, with ties broken by ascending time to deadline. For
            // example, two in-progress missions with 100 and 50 left appear as 50 then 100, after
            // any new or completed ones.
            var globalMissionOrderedQuests = globalMissionOurQuests.OrderBy(g => OrderMap[g.Key.StateId]).ThenBy(g => g.Key.TimeToDeadLine);
            var globalMissionOrderedList = globalMissionOrderedQuests.ToList();
            foreach (var globalMission in globalMissionOrderedList)
            {
                var promoQuestTabItemContext = new PromoQuestTabItemContext();
                promoQuestTabItemContext.SetData(globalMission.Key.QuestId, globalMission.Value.IconUrl);
                // Each refresh creates new tab contexts, and each is wired so a click selects the
                // id it was given.
                promoQuestTabItemContext.OnItemClicked += LoadGlobalMissionContentById;
                globalMissionTabItems.Add(promoQuestTabItemContext);
            }

            GlobalMissionTabItems.Set(globalMissionTabItems);
        }

        private void RefillGlobalMissionData(UserReadContext user)
        {
            // Returns early, leaving every property at its previous value, when the state or its
            // quest cannot be found.
            var questState = user.Quests.GetStateById(_currentGlobalMissionStateId);
            if (questState == null) return;

            var quest = user.Quests[questState.QuestId];
            if (quest == null) return;

            _currentGlobalMissionPrototypeId = quest.PrototypeId;

            // An alliance mission needs alliance membership to take part and granted alliance
            // achievements to pass probation. Non-alliance missions always count as passed.
            UserCanNotTakePartInAllianceMission.Set(quest.IsAllianceGlobalMission && !user.Alliance.HasAlliance);
            UserPassedProbation.Set(!quest.IsAllianceGlobalMission || user.Alliance.AchievementsWereGranted);

            QuestName.Set(quest.Name);
            MainQuestIcon.Set(quest.PictureUrl);

            IsNew.Set(questState.IsNew);
            IsUpcoming.Set(questState.IsUpcoming);
            IsCompleted.Set(questState.IsCompleted);
            IsProgress.Set(questState.IsProgress);
            // A rating mission does not update Progress below, and its details open in the rating
            // details form.
            IsRating.Set(quest.MissionMotivation.HasValue && quest.MissionMotivation.Value == GlobalMissionMotivation.Rating);
            IsHybridAndNoAlly.Set(quest.UseAllianceBehaviour && !user.RawGameData.IsAllianceAchievementsAvailable);

            if (IsUpcoming.Value)
            {
                Timer.Set(questState.TimeToStart);
            }
            else
            {
                Timer.Set(questState.TimeToDeadLine);
            }

            // Button text priority: the join-clan label when an alliance mission lacks an
            // alliance, then the start label for a new mission, otherwise the generic next label.
            var buttonLocKey = "forms-formChangeResourcesControl_next";
            if (quest.IsAllianceGlobalMission && !user.Alliance.HasAlliance)
                buttonLocKey = "forms-formQuest_joinToClan";
            else if (IsNew.Value)
                buttonLocKey = "forms-GlobalMission-startGlobalMissionButton";

            ButtonName.Set(Localization.Get(buttonLocKey));

            // Description priority: missing alliance, then unpassed probation, then the upcoming,
            // in-progress and completed texts. A state matching none of those flags falls back to
            // IntroText.
            if (UserCanNotTakePartInAllianceMission.Value)            
                QuestDescription.Set(Localization.Get("forms-formGM_NeedToBeAnAllianceMember"));            
            else if (!UserPassedProbation.Value)            
                QuestDescription.Set(Localization.Get("forms-formGM_NeedToPassProbation"));            
            else if (IsUpcoming.Value)             
                QuestDescription.Set(quest.OutroText2);            
            else if (IsProgress.Value)            
                QuestDescription.Set(quest.IntroShortText);            
            else if (IsCompleted.Value)            
                QuestDescription.Set(quest.OutroText);            
            else            
                QuestDescription.Set(quest.IntroText);

            var globalMissionCompletion = questState.GlobalMissionComplition;
            // Wraps the bonus name in the mission's label colour, the same value stored in
            // GMColor.
            ItemName.Set($"[{quest.GlobalMissionColor.LabelsColor}]{quest.GlobalMissionBonusName}[-]");
            GMColor.Set(quest.GlobalMissionColor.LabelsColor);
            
            // Rating, league, trophy and progress are filled only when the state has completion
            // data. Otherwise they keep whatever an earlier refill set.
            if (globalMissionCompletion != null)
            {
                var locKey = quest.IsAllianceGlobalMission ? "forms-GlobalMission_clanRatingPlace" : "forms-GlobalMission-ratingPlace";

                // A ?? placeholder place is shown at once, and the command callback below replaces
                // it.
                MyRating.Set(
                    Model.Base.Common.Localization.Localizer.Instance.Localize(locKey,
                        $"[82BDF9]??[-]"));

                // The request uses the mission prototype and the user's league from the completion
                // data. The returned zero-based position is shown one-based, so position 0 becomes
                // 1, while a negative position yields ?? again.
                new GetUserGlobalMissionRatingCmd(quest.PrototypeId, globalMissionCompletion.UserLeague).IfOk(cmd =>
                {
                    var getUserRatingsCmd = (GetUserGlobalMissionRatingCmd)cmd;
                    if (getUserRatingsCmd != null)
                    {
                        var myPlace = getUserRatingsCmd.Response.Dto.Position >= 0 ? (getUserRatingsCmd.Response.Dto.Position + 1).ToString(System.Globalization.CultureInfo.InvariantCulture)
                                : "??";

                        MyRating.Set(Model.Base.Common.Localization.Localizer.Instance.Localize(locKey,
                            $"[82BDF9]{myPlace}[-]"));
                    }
                }).Execute();

                // Falls back to ?? when the completion's UI league id has no name on the quest.
                var userLeague = quest.UiLeagueNamesById.ContainsKey(globalMissionCompletion.UiLeague) ? quest.UiLeagueNamesById[globalMissionCompletion.UiLeague].Value : "??";
                UserLeagueName.Set($"{Localization.Get("forms-formGM_label_your_league")} [82BDF9]{userLeague}[-]");
                
                TrophyItem.SetGlobalEventTrophy(user, quest.PrototypeId, globalMissionCompletion.BonusUserCurrent);
                
                if(!IsRating.Value)
                    Progress.Set(quest, questState);
            }
        }

        /// <summary>
        /// Keeps the current selection if a tab still carries its id. Otherwise it selects the
        /// first tab, or 0 for an empty list. For example, when the selected mission disappears,
        /// the first mission in OrderMap order becomes current.
        /// </summary>
        private void CheckCurrentGlobalMission()
        {
            foreach (var item in GlobalMissionTabItems)
            {
                if (item.GetQuestId() == _currentGlobalMissionStateId) return;
            }
            _currentGlobalMissionStateId = GlobalMissionTabItems.Count == 0 ? 0 : GlobalMissionTabItems[0].GetQuestId();
        }

        /// <summary>
        /// Returns the tab whose Highlighted flag is set, or null when none is. On null,
        /// OnActionButtonPressed skips starting the quest.
        /// </summary>
        private PromoQuestTabItemContext GetCurrentGlobalMission()
        {
            foreach (var item in GlobalMissionTabItems)
            {
                if (item.Highlighted)
                {
                    return item;
                }
            }
            return null;
        }

        private void ActivateCurrentTab()
        {
            foreach (var item in GlobalMissionTabItems)
            {
                // Activates each tab whose id equals the current id and deactivates every other
                // tab.
                item.SetActive(item.GetQuestId() == _currentGlobalMissionStateId);
            }
        }

        /// <summary>
        /// Tab click handler that updates the selection and refills data outside Refresh. It opens
        /// its own user read scope, which the using block disposes after the refill.
        /// </summary>
        private void LoadGlobalMissionContentById(int questStateId)
        {
            _currentGlobalMissionStateId = questStateId;
            ActivateCurrentTab();
            using (var user = Model.Base.AppModel.ReadUser())
            {
                RefillGlobalMissionData(user);
            }
        }

        private void OnActionButtonPressed()
        {
            // Alliance missions do nothing without an alliance. A new mission is started first,
            // and its details open only when the start command succeeds; other states go straight
            // to details.
            if (UserCanNotTakePartInAllianceMission.Value) return;
            if (IsNew.Value)
            {
                var globalMission = GetCurrentGlobalMission();
                if (globalMission != null)
                    new StartQuestCmd(globalMission.GetQuestId())
                        .IfOk(cmd => ShowCurrentGlobalMissionDetailes())
                        .Execute();
            }
            else
            {
                ShowCurrentGlobalMissionDetailes();
            }
        }

        private void OnJoinClanButtonPressed()
        {
            // Opens the clan form with NeedToGoBack set.
            AppViewModel.Forms.Open(FormType.ClanForm, new Clans.ClanContext.State()
                {
                    NeedToGoBack = true
                });
        }

        private void ShowCurrentGlobalMissionDetailes()
        {
            // Rating missions open the rating details form and others the regular details form.
            // Both receive the prototype id from the last refill, not the state id.
            if (IsRating.Value)
            {
                AppViewModel.Forms.Open(FormType.GlobalMissionRatingDetailesForm, 
                    new GlobalMissionRatingDetailesContext.State()
                    {
                        QuestPrototypeId = _currentGlobalMissionPrototypeId
                    });
            }
            else
            {
                AppViewModel.Forms.Open(FormType.GlobalMissionDetailesForm,
                    new GlobalMissionDetailesContext.State()
                    {
                        QuestPrototypeId = _currentGlobalMissionPrototypeId
                    });
            }
        }
    }
}
