/*
 * Builds the view state for one global mission's progress screen and handles its single action
 * button. Set stores a quest prototype id, and Refresh later resolves it to the user's quest state
 * and quest, then fills progress, rating, multiplier and three reward groups: earned now, next
 * thresholds, and rewards to claim. The button does one of two things. While the mission is open,
 * it runs the quest's client navigation action. Once the mission is completed, it sends a
 * close-quest command with the earned bonus ids plus the one extra reward the player picked in
 * ChooseAdditionalRewardBlockContext. The nested contexts are per-row view models that turn bonus
 * data into coloured labels and trophy lists.
 */
using System.Collections.Generic;
using System;
using System.Globalization;
using System.Linq;
using Assets.Model.Base;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Common.Analytics;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Gameplay.Common.SceneObjects;
using Assets.Model.Base.Gameplay.Map;
using Assets.Model.Base.Gameplay.Messages.Data;
using Assets.Model.Base.Gameplay.Quests;
using Assets.Model.Base.Gameplay.Quests.Completions;
using Assets.Model.Base.Gameplay.Quests.Data;
using Assets.Model.Base.Gameplay.Quests.GlobalMissions;
using Assets.Model.Base.Gameplay.Quests.GlobalMissions.Data;
using Assets.Model.Base.Gameplay.Ratings.GlobalMission;
using Assets.Model.Base.Gameplay.Users.Data;
using Assets.Model.Base.Network.GameServer;
using Assets.ViewModel.Base.Common;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Controls;
using Assets.ViewModel.Base.Controls.MainScene.Map;
using Assets.ViewModel.Base.Forms.Quests;
using Assets.ViewModel.Base.Forms.UnitShop;

namespace Assets.ViewModel.Base.Forms.GlobalMission
{
    /// <summary>
    /// Every bound property is readonly and created once, so views can bind to the same instances
    /// while Refresh only changes their values or replaces collection contents.
    /// </summary>
    public class GlobalMissionProgressContext : RefreshableContext
    {
        public readonly StringProperty ItemName = new StringProperty();
        public readonly ScaledProgressContext Progress = new ScaledProgressContext();
        public readonly StringProperty MyRating = new StringProperty();
        public readonly StringProperty Multiplier = new StringProperty();

        /// <summary>
        /// Holds the mission's label colour on its own, and the item name, multiplier and points
        /// texts use the same colour inside their markup.
        /// </summary>
        public readonly StringProperty GMColor = new StringProperty();

        public readonly TrophyItemContext TrophyItem = new TrophyItemContext();
        public readonly Collection<PointsPriceContext> PointsPrice = new Collection<PointsPriceContext>();

        public readonly Collection<CurrentRewardItemContext> CurrentRewards = new Collection<CurrentRewardItemContext>();
        public readonly CurrentAdditionalRewardItemContext CurrentAdditionalRewards = new CurrentAdditionalRewardItemContext();

        public readonly Collection<NextRewardItemContext> NextRewards = new Collection<NextRewardItemContext>();
        public readonly NextAdditionalRewardItemContext NextAdditionalRewards = new NextAdditionalRewardItemContext();

        public readonly Collection<TrophyItemContext> MyRewards = new Collection<TrophyItemContext>();
        public readonly ChooseAdditionalRewardBlockContext MyAdditionalRewards = new ChooseAdditionalRewardBlockContext();

        /// <summary>
        /// These flags are filled by the Fill*RewardData methods and drive which reward blocks the
        /// view shows. An additional-reward flag is true only when exactly two special bonuses were
        /// set.
        /// </summary>
        public readonly BoolProperty HasCurrentRewards = new BoolProperty();
        public readonly BoolProperty HasCurrentAdditionalRewards = new BoolProperty();
        public readonly BoolProperty HasAllNextRewards = new BoolProperty();
        public readonly BoolProperty HasNextSimpleRewards = new BoolProperty();
        public readonly BoolProperty HasNextAdditionalRewards = new BoolProperty();
        public readonly BoolProperty HasMySimpleRewards = new BoolProperty();
        public readonly BoolProperty HasMyAdditionalRewards = new BoolProperty();

        public readonly BoolProperty IsCompleted = new BoolProperty();

        public readonly StringProperty ActionButtonText = new StringProperty();
        public readonly BoolProperty IsActionButtonActive = new BoolProperty();

        /// <summary>
        /// Holds -1 until Set is called, so any lookup made before then uses -1 as the prototype
        /// id.
        /// </summary>
        private int _questPrototypeId = -1;

        #region Init

        /// <summary>
        /// The selection handler is attached once here because MyAdditionalRewards is readonly and
        /// lives as long as this context. It recomputes the button state the same way Refresh does
        /// at its end.
        /// </summary>
        public GlobalMissionProgressContext()
        {
            MyAdditionalRewards.OnItemSelectionChanged += () =>
            {
                // The button is active when the mission is still open, or when there is no two-way
                // extra reward to choose, or when one side is picked. For example, a completed
                // mission with a choice and nothing selected gives false || false || false, so the
                // button is inactive.
                IsActionButtonActive.Set(!IsCompleted.Value || !HasMyAdditionalRewards.Value || MyAdditionalRewards.HasAnySelectedItem());
            };
        }

        /// <summary>
        /// Refresh reads _questPrototypeId, so the id is stored before the context is marked dirty.
        /// </summary>
        public void Set(int questPrototypeId)
        {
            _questPrototypeId = questPrototypeId;
            MarkAsDirty();
        }

        /// <summary>
        /// When completed, the press claims the reward. Otherwise it looks up the quest again under
        /// a fresh read context and performs its client action, or just closes the form if the
        /// quest has none.
        /// </summary>
        public void OnActionButtonPressed()
        {
            if (IsCompleted.Value)
                TakeReward();
            else
            {
                using (var user = AppModel.ReadUser())
                {
                    var state = user.Quests.GetStateByPrototype(_questPrototypeId);
                    // A missing state or quest leaves the screen untouched with no navigation.
                    if (state == null)
                        return;

                    var quest = user.Quests[state.QuestId];
                    if (quest == null)
                        return;

                    if (quest.ClientAction != null)
                    {
                        switch (quest.ClientAction.Type)
                        {
                            case ClientActionType.OpenBuilding:
                                // Without a building type argument nothing happens. If the user's
                                // sector has no building of that type, the form is closed instead
                                // of opening one.
                                if (quest.ClientAction.ArgInt == null)
                                    break;

                                var building = user.Sector.GetBuildingByType((quest.ClientAction.ArgInt.Value));
                                if (building == null)
                                {
                                    AppViewModel.Forms.Close();
                                    break;
                                }

                                AppViewModel.Forms.OpenBuilding(building);
                                break;
                            case ClientActionType.OpenQuest:
                                // Opens the target quest's details only when both the target quest
                                // and its state exist; otherwise the press does nothing.
                                if (quest.ClientAction.ArgInt != null)
                                {
                                    var questTarget = user.Quests[quest.ClientAction.ArgInt.Value];
                                    if (questTarget == null)
                                        break;

                                    var questState = user.Quests.GetStateById(questTarget.Id);
                                    if (questState == null)
                                        break;

                                    AppViewModel.Forms.Open(FormType.QuestDetailsForm, new QuestDetailsContext.State(questState, questTarget.Id));
                                }
                                break;
                            case ClientActionType.OpenUrl:
                                AnalyticsManager.OpenUrl(quest.ClientAction.ArgStr);
                                break;
                            case ClientActionType.OpenBank:
                                AppViewModel.Forms.Open(FormType.BankFormTDR);
                                break;
                            // Does no navigation and leaves the current form open.
                            case ClientActionType.OpenGift:
                                break;
                            case ClientActionType.OpenUnitShop:
                                // ArgInt2 selects the shop tab and becomes tab 0 when null. ArgInt
                                // passes through as an optional scene object type to scroll to.
                                AppViewModel.Forms.Open(FormType.UnitShopForm, new UnitShopContext.State { TabToOpen = (UnitShopContext.Tab)(quest.ClientAction.ArgInt2 ?? 0), ScrollToSceneObjectTypeId = quest.ClientAction.ArgInt});
                                break;
                            case ClientActionType.OpenBuildingShop:
                                AppViewModel.Forms.Open(FormType.BuildingShopForm);
                                break;
                            case ClientActionType.OpenMap:
                                // The form is closed before the map opens. A map position is used
                                // only when both ArgInt and ArgInt2 are present; otherwise the map
                                // opens without one.
                                AppViewModel.Forms.Close();
                                if (quest.ClientAction.ArgInt != null && quest.ClientAction.ArgInt2 != null)
                                    AppViewModel.SceneManager.OpenMap(new MapPos(quest.ClientAction.ArgInt.Value, quest.ClientAction.ArgInt2.Value), GlobalMapContext.GlobalMapStates.Normal, true);
                                else
                                    AppViewModel.SceneManager.OpenMap(GlobalMapContext.GlobalMapStates.Normal, true);
                                break;
                            case ClientActionType.OpenTechnologyTree:
                                AppViewModel.Forms.Open(FormType.TechnologyFormTdr);
                                break;
                            case ClientActionType.OpenEmmittersMap:
                                AppViewModel.SceneManager.OpenMap(GlobalMapContext.GlobalMapStates.Towers);
                                break;
                            // Any other action type closes two forms and returns to the sector
                            // scene.
                            default:
                                AppViewModel.Forms.Close();
                                AppViewModel.Forms.Close();
                                AppViewModel.SceneManager.OpenSector();
                                break;
                        }
                        // Returning here skips the generic close below, so only quests with no
                        // client action fall through to closing the form.
                        return;
                    }

                    AppViewModel.Forms.Close();
                }
            }
        }

        #endregion

        #region Base

        protected override void Subscribe(UserReadContext user)
        {
            // QuestStateChanged is the only user event enabled for this context, so the screen is
            // rebuilt on quest state changes.
            Subscriber.Enable(user.Quests.QuestStateChanged);
        }
        protected override void Refresh(UserReadContext user)
        {
            // If the prototype has no state or quest, Refresh returns early and every property
            // keeps its previous values.
            var state = user.Quests.GetStateByPrototype(_questPrototypeId);
            if (state == null)
                return;

            var quest = user.Quests[state.QuestId];
            if (quest == null)
                return;

            // IsCompleted is set before the fill methods and the button text are computed, because
            // both read it.
            IsCompleted.Set(state.IsCompleted);

            FillProgressData(user, quest, state);
            FillRewardData(user, quest, state);

            ActionButtonText.Set((Localization.Get(IsCompleted.Value ? "forms-formGM_button_claimReward" : "forms-formGM_button_beginMission")));
            // This runs after FillMyRewardData, which resets both extra-reward choices to
            // unselected. A completed mission that offers a choice therefore always starts with
            // the button inactive after a refresh.
            IsActionButtonActive.Set(!IsCompleted.Value || !HasMyAdditionalRewards.Value || MyAdditionalRewards.HasAnySelectedItem());
        }

        /// <summary>
        /// Fills the name, progress bar, rating, multiplier, trophy and points-price rows. The
        /// rating, multiplier and trophy parts are updated only when the state carries global
        /// mission completion data.
        /// </summary>
        private void FillProgressData(UserReadContext user, Assets.Model.Base.Gameplay.Quests.Data.Quest quest, QuestState state)
        {
            // The text is wrapped as [colour]text[-], so the name shows in the mission's label
            // colour.
            ItemName.Set(string.Format("[{0}]{1}[-]", quest.GlobalMissionColor.LabelsColor, quest.GlobalMissionBonusName));

            GMColor.Set(quest.GlobalMissionColor.LabelsColor);

            Progress.Set(quest, state);

            var comp = state.GlobalMissionComplition;
            if (comp != null)
            {
                // Alliance missions use a clan rating text; all other missions use the personal
                // rating text.
                var locKey = quest.IsAllianceGlobalMission ? "forms-GlobalMission_clanRatingPlace" : "forms-GlobalMission-ratingPlace";
                // A placeholder of "??" is shown at once, so the label is never empty while the
                // rating request is pending.
                MyRating.Set(Localizer.Instance.Localize(locKey,
                    string.Format("{0}{1}[-]", "[82BDF9]", "??")));

                // The rating is requested for the mission prototype in the player's current
                // league. The callback given to IfOk replaces the placeholder when the command
                // reports success.
                new GetUserGlobalMissionRatingCmd(quest.PrototypeId, comp.UserLeague).IfOk(cmd =>
                {
                    var realCmd = (GetUserGlobalMissionRatingCmd)cmd;
                    if (realCmd != null)
                    {
                        // The server position is zero-based, so 0 is shown as "1" and 4 as "5".
                        // Any negative position keeps the "??" placeholder.
                        var pos = realCmd.Response.Dto.Position >= 0 ? (realCmd.Response.Dto.Position + 1).ToString(CultureInfo.InvariantCulture)  : "??";
                        MyRating.Set(Localizer.Instance.Localize(locKey, string.Format("{0}{1}[-]", "[82BDF9]", pos)));
                    }
                }).Execute();

                // The multiplier is computed from the player's current bonus value and then
                // wrapped in the mission colour.
                var multiplier = GlobalMissionManager.GetGlobalMultiplier(user, quest, state, comp.BonusUserCurrent);
                Multiplier.Set(string.Format("[{0}]{1}[-]", quest.GlobalMissionColor.LabelsColor, Localizer.Instance.Localize("forms-GlobalMission-scaleFormat", multiplier)));

                TrophyItem.SetGlobalEventTrophy(user, quest.PrototypeId, comp.BonusUserCurrent);
            }


            // The points-price rows are rebuilt from scratch on every refresh, one row per
            // GlobalMissionPointsPriceUi entry, and replace the collection in a single Set call.
            List<PointsPriceContext> pointsPrice = new List<PointsPriceContext>();
            foreach (var point in quest.GlobalMissionPointsPriceUi)
                pointsPrice.Add(new PointsPriceContext().Set(quest, point));
            PointsPrice.Set(pointsPrice);
        }

        /// <summary>
        /// The order matters: FillMyRewardData reads CurrentRewards.Count, which
        /// FillCurrentRewardData sets first.
        /// </summary>
        private void FillRewardData(UserReadContext user, Assets.Model.Base.Gameplay.Quests.Data.Quest quest, QuestState state)
        {
            FillCurrentRewardData(user, quest, state);
            FillNextRewardData(quest, state);
            FillMyRewardData(user, quest, state);
        }

        /// <summary>
        /// Earned simple bonuses become one row each. Earned special bonuses fill the two-column
        /// block only when there are exactly two of them.
        /// </summary>
        private void FillCurrentRewardData(UserReadContext user, Assets.Model.Base.Gameplay.Quests.Data.Quest quest, QuestState state)
        {
            List<GlobalMissionBonusContent> earnedSimpleBonuses;
            List<GlobalMissionSpecialBonus> earnedSpecialBonuses;
            GlobalMissionManager.GetEarnedBonuses(user, quest, state, out earnedSimpleBonuses, out earnedSpecialBonuses);

            var currentRewards = new List<CurrentRewardItemContext>();
            foreach (var bonus in earnedSimpleBonuses)
                currentRewards.Add(new CurrentRewardItemContext().Set(bonus));
            CurrentRewards.Set(currentRewards);

            var hasCurrentAdditionalRewards = CurrentAdditionalRewards.Set(earnedSpecialBonuses);
            HasCurrentAdditionalRewards.Set(hasCurrentAdditionalRewards);

            // The current-rewards section counts as present if there is at least one simple row or
            // if the special pair was set. For example, zero simple bonuses with two specials
            // still gives true.
            HasCurrentRewards.Set(CurrentRewards.Count > 0 || hasCurrentAdditionalRewards);
        }

        /// <summary>
        /// Builds rows for rewards not yet reached; unlike the earned lists, these come from quest
        /// and state alone.
        /// </summary>
        private void FillNextRewardData(Assets.Model.Base.Gameplay.Quests.Data.Quest quest, QuestState state)
        {
            List<GlobalMissionBonusContent> nextSimpleBonuses;
            List<GlobalMissionSpecialBonus> nextSpecialBonuses;
            GlobalMissionManager.GetNextBonuses(quest, state, out nextSimpleBonuses, out nextSpecialBonuses);

            var nextRewards = new List<NextRewardItemContext>();
            foreach (var bonus in nextSimpleBonuses)
                nextRewards.Add(new NextRewardItemContext().Set(quest, bonus));
            NextRewards.Set(nextRewards);

            HasNextAdditionalRewards.Set(NextAdditionalRewards.Set(quest, nextSpecialBonuses));

            HasNextSimpleRewards.Set(NextRewards.Count > 0);

            // HasAllNextRewards is true only when both the simple rows and the two-way special
            // block are present.
            HasAllNextRewards.Set(HasNextSimpleRewards.Value && HasNextAdditionalRewards.Value);
        }

        /// <summary>
        /// Builds the claimable trophies and the two-option choice. Calling MyAdditionalRewards.Set
        /// clears any selection the player had made.
        /// </summary>
        private void FillMyRewardData(UserReadContext user, Assets.Model.Base.Gameplay.Quests.Data.Quest quest, QuestState state)
        {
            List<GlobalMissionBonusContent> earnedSimpleBonuses;
            List<GlobalMissionSpecialBonus> earnedSpecialBonuses;
            GlobalMissionManager.GetEarnedBonuses(user, quest, state, out earnedSimpleBonuses, out earnedSpecialBonuses);

            var myRewards = new List<TrophyItemContext>();
            foreach (var bonus in earnedSimpleBonuses)
                myRewards.Add(new TrophyItemContext().SetQuestBonus(bonus));
            MyRewards.Set(myRewards);

            HasMyAdditionalRewards.Set(MyAdditionalRewards.Set(quest, earnedSpecialBonuses));

            // Reads CurrentRewards, which FillCurrentRewardData filled earlier in the same
            // refresh.
            HasMySimpleRewards.Set(CurrentRewards.Count > 0);
        }
        #endregion

        #region Action

        /// <summary>
        /// Claims the completed mission. It sends one CloseQuestCmd holding the ids of all earned
        /// simple bonuses plus the chosen special bonus id, if a choice was offered.
        /// </summary>
        private void TakeReward()
        {
            List<GlobalMissionBonusContent> earnedBonuses;

            // Claiming is blocked while a choice is offered and nothing is picked. This guard also
            // keeps GetSelectedBonusId from returning -1 below.
            if (HasMyAdditionalRewards.Value && !MyAdditionalRewards.HasAnySelectedItem())
                return;

            QuestState state = null;
            Assets.Model.Base.Gameplay.Quests.Data.Quest quest = null;
            var ids = new HashSet<int>();
            List<GlobalMissionBonusContent> selectedBonuses = null;
            List<GlobalMissionSpecialBonus> specialBonuses;
            using (var user = AppModel.ReadUser())
            {
                state = user.Quests.GetStateByPrototype(_questPrototypeId);
                if (state == null)
                {
                    // If the quest or its state has gone, the screen returns to the previous form
                    // instead of claiming.
                    AppViewModel.Forms.OpenPrevious();
                    return;
                }

                quest = user.Quests[state.QuestId];
                if (quest == null)
                {
                    AppViewModel.Forms.OpenPrevious();
                    return;
                }

                // Earned bonuses are recomputed from the live user data rather than taken from the
                // displayed rows, and the read context is released before the command is sent.
                GlobalMissionManager.GetEarnedBonuses(user, quest, state, out earnedBonuses, out specialBonuses);
            }

            // A HashSet is used so a bonus id that appears more than once is sent only once.
            foreach (var bonus in earnedBonuses)
                ids.Add(bonus.BonusId);

            if (HasMyAdditionalRewards.Value)
            {
                var selectedBonusId = MyAdditionalRewards.GetSelectedBonusId();
                ids.Add(selectedBonusId);

                // The chosen special bonus's content is kept only to build the reward notification
                // text. If no special bonus has that id, the notification lists the simple bonuses
                // alone.
                var bonus = specialBonuses.FirstOrDefault(i => selectedBonusId == i.BonusId);
                if (bonus != null)
                    selectedBonuses = bonus.Content;
            }

            // After the command succeeds, navigation runs first, then a localized reward
            // notification is pushed. The notification lists the earned simple bonuses and the
            // chosen special content captured above.
            new CloseQuestCmd(state, ids.ToList()).IfOk(cmd =>
            {
                OnCloseQuestFinished();
                AppModel.Notifications.PushLocalizedNotification(Localizer.Instance.Localize("notification-reward", GlobalMissionManager.GetGlobalMissionsEarnedBonusesStr(earnedBonuses, selectedBonuses)), NotificationGroupId.ItemsUse);
            }).Execute();
        }

        /// <summary>
        /// Closes the form when the user has no global missions left; otherwise it goes back to the
        /// previous form, such as a mission list.
        /// </summary>
        private void OnCloseQuestFinished()
        {
            using (var user = AppModel.ReadUser())
            {
                var gms = user.Quests.GetGlobalMissions();
                if (gms.Count == 0)
                    AppViewModel.Forms.Close();
                else
                    AppViewModel.Forms.OpenPrevious();
            }
        }

        #endregion

        #region Contextes

        /// <summary>
        /// One row of the points-price list, showing a description and a points text in the
        /// mission's colour.
        /// </summary>
        public class PointsPriceContext : SimpleContext
        {
            public readonly StringProperty Description = new StringProperty();
            public readonly StringProperty PointsText = new StringProperty();

            public readonly StringProperty GMColor = new StringProperty();

            public PointsPriceContext()
            {
            }

            /// <summary>
            /// Returns this so rows can be created and filled in one expression inside the build
            /// loop.
            /// </summary>
            public PointsPriceContext Set(Assets.Model.Base.Gameplay.Quests.Data.Quest quest, PointsPriceUi price)
            {
                Description.Set(price.Description);
                GMColor.Set(quest.GlobalMissionColor.LabelsColor);
                PointsText.Set(string.Format("[{0}]{1}[-]", quest.GlobalMissionColor.LabelsColor, price.PointsText));
                return this;
            }
        }

        /// <summary>
        /// One row for the next reward threshold, showing the amount still needed in the mission
        /// colour and the reward as a trophy.
        /// </summary>
        public class NextRewardItemContext : SimpleContext
        {
            public readonly TrophyItemContext TrophyItem = new TrophyItemContext();
            public readonly StringProperty Value = new StringProperty();

            public readonly StringProperty GMColor = new StringProperty();

            public readonly BoolProperty IsLabelsReversed = new BoolProperty();

            public NextRewardItemContext()
            {
            }

            public NextRewardItemContext Set(Assets.Model.Base.Gameplay.Quests.Data.Quest quest, GlobalMissionBonusContent bonus)
            {
                // The label order is flipped for every language except English.
                IsLabelsReversed.Set(!Localizer.IsEnglish);

                GMColor.Set(quest.GlobalMissionColor.LabelsColor);

                Value.Set(string.Format("[{0}]{1}[-]", quest.GlobalMissionColor.LabelsColor, bonus.EarsToNext));

                TrophyItem.SetQuestBonus(bonus);
                return this;
            }
        }

        /// <summary>
        /// Shows the two special bonuses at the next threshold side by side, each with its
        /// remaining amount and its content trophies.
        /// </summary>
        public class NextAdditionalRewardItemContext : SimpleContext
        {
            public readonly StringProperty LeftValue = new StringProperty();
            public readonly StringProperty RightValue = new StringProperty();

            public readonly StringProperty GMColor = new StringProperty();

            public readonly BoolProperty IsLabelsReversed = new BoolProperty();

            public readonly Collection<TrophyItemContext> Left = new Collection<TrophyItemContext>();
            public readonly Collection<TrophyItemContext> Right = new Collection<TrophyItemContext>();

            public NextAdditionalRewardItemContext()
            {
            }

            /// <summary>
            /// Returns false and leaves every property unchanged unless there are exactly two
            /// bonuses. With one or three bonuses, whatever was set earlier stays in place, and the
            /// caller hides the block through the returned flag.
            /// </summary>
            public bool Set(Assets.Model.Base.Gameplay.Quests.Data.Quest quest, List<GlobalMissionSpecialBonus> bonuses)
            {
                if (bonuses.Count != 2)
                    return false;

                // The first bonus always goes to the left column and the second to the right.
                var left = bonuses[0];
                var right = bonuses[1];

                IsLabelsReversed.Set(!Localizer.IsEnglish);

                GMColor.Set(quest.GlobalMissionColor.LabelsColor);

                LeftValue.Set(string.Format("[{0}]{1}[-]", quest.GlobalMissionColor.LabelsColor, left.EarsToNext));
                RightValue.Set(string.Format("[{0}]{1}[-]", quest.GlobalMissionColor.LabelsColor, right.EarsToNext));

                List<TrophyItemContext> localLeft = new List<TrophyItemContext>();
                foreach (var content in left.Content)
                {
                    localLeft.Add(new TrophyItemContext().SetQuestBonus(content));
                }
                Left.Set(localLeft);

                List<TrophyItemContext> localRight = new List<TrophyItemContext>();
                foreach (var content in right.Content)
                {
                    localRight.Add(new TrophyItemContext().SetQuestBonus(content));
                }
                Right.Set(localRight);

                return true;
            }
        }

        /// <summary>
        /// One option in the two-way extra reward choice: its title, bonus id, content trophies and
        /// selection flag.
        /// </summary>
        public class ChooseAdditionalRewardItemContext : SimpleContext
        {
            public readonly StringProperty Title = new StringProperty();

            public readonly BoolProperty IsSelected = new BoolProperty();

            public readonly IntProperty BonusId = new IntProperty();

            public readonly Collection<TrophyItemContext> Items = new Collection<TrophyItemContext>();

            public ChooseAdditionalRewardItemContext()
            {
            }

            /// <summary>
            /// Raised with this option as the argument. ChooseAdditionalRewardBlockContext
            /// subscribes to it on both of its options.
            /// </summary>
            public event Action<ChooseAdditionalRewardItemContext> OnItemClicked;

            public ChooseAdditionalRewardItemContext Set(Assets.Model.Base.Gameplay.Quests.Data.Quest quest, GlobalMissionSpecialBonus bonus)
            {
                Title.Set(bonus.Name);

                BonusId.Set(bonus.BonusId);

                List<TrophyItemContext> localItems = new List<TrophyItemContext>();
                foreach (var content in bonus.Content)
                {
                    localItems.Add(new TrophyItemContext().SetQuestBonus(content));
                }
                Items.Set(localItems);

                // Filling an option always clears its selection, so each refresh starts with
                // nothing chosen.
                SetSelection(false);

                return this;
            }

            public void SetSelection(bool selection)
            {
                IsSelected.Set(selection);
            }

            private void OnItemClick()
            {
                if (OnItemClicked != null)
                    OnItemClicked(this);
            }
        }

        /// <summary>
        /// Holds exactly two options and keeps at most one of them selected. OnItemSelectionChanged
        /// tells the owner to recompute the action button.
        /// </summary>
        public class ChooseAdditionalRewardBlockContext : SimpleContext
        {
            public readonly ChooseAdditionalRewardItemContext Left = new ChooseAdditionalRewardItemContext();
            public readonly ChooseAdditionalRewardItemContext Right = new ChooseAdditionalRewardItemContext();

            public Action OnItemSelectionChanged;

            public ChooseAdditionalRewardBlockContext()
            {
                // Both options share one handler, which tells them apart by comparing references.
                Left.OnItemClicked += OnItemClicked;
                Right.OnItemClicked += OnItemClicked;
            }

            /// <summary>
            /// Returns false unless there are exactly two special bonuses; in that case both
            /// options keep their previous contents and selection.
            /// </summary>
            public bool Set(Assets.Model.Base.Gameplay.Quests.Data.Quest quest, List<GlobalMissionSpecialBonus> bonuses)
            {
                if (bonuses.Count != 2)
                    return false;

                var left = bonuses[0];
                var right = bonuses[1];

                Left.Set(quest, left);

                Right.Set(quest, right);

                return true;
            }

            public bool HasAnySelectedItem()
            {
                return Left.IsSelected.Value || Right.IsSelected.Value;
            }

            public int GetSelectedBonusId()
            {
                // Left is checked first and -1 means nothing is selected. Since selection is
                // exclusive, at most one side can be true.
                return Left.IsSelected.Value ? Left.BonusId.Value : (Right.IsSelected.Value ? Right.BonusId.Value : -1);
            }

            /// <summary>
            /// Selects the clicked option and deselects the other. For example, clicking Right sets
            /// Left false and Right true, then notifies the owner.
            /// </summary>
            private void OnItemClicked(ChooseAdditionalRewardItemContext context)
            {
                Left.SetSelection(context == Left);
                Right.SetSelection(context == Right);

                if (OnItemSelectionChanged != null)
                    OnItemSelectionChanged();
            }
        }

        /// <summary>
        /// One earned reward row: a localized value text, a name and an icon.
        /// </summary>
        public class CurrentRewardItemContext : SimpleContext
        {
            public readonly StringProperty RewardValue = new StringProperty();
            public readonly StringProperty RewardName = new StringProperty();
            public readonly StringProperty RewardIcon = new StringProperty();

            public CurrentRewardItemContext()
            {
            }

            public CurrentRewardItemContext Set(GlobalMissionBonusContent bonus)
            {
                // The format receives the base count, the multiplier and the multiplied result in
                // that order, so the row can show the base count, the multiplier and their
                // product.
                RewardValue.Set(Localizer.Instance.Localize("forms-GlobalMission-currentRewardFormat",
                                                            bonus.Count,
                                                            bonus.Multiplier,
                                                            bonus.MultipliedCount));
                RewardName.Set(bonus.Name);
                RewardIcon.Set(bonus.Icon);

                return this;
            }
        }

        /// <summary>
        /// Two columns of earned reward rows for the two special bonuses, using the same row type
        /// as the simple current rewards.
        /// </summary>
        public class CurrentAdditionalRewardItemContext : SimpleContext
        {
            public readonly Collection<CurrentRewardItemContext> Left = new Collection<CurrentRewardItemContext>();
            public readonly Collection<CurrentRewardItemContext> Right = new Collection<CurrentRewardItemContext>();

            public CurrentAdditionalRewardItemContext()
            {
            }

            /// <summary>
            /// Returns false and leaves both columns as they were unless there are exactly two
            /// bonuses. On true, the first bonus's content fills Left and the second's fills Right.
            /// </summary>
            public bool Set(List<GlobalMissionSpecialBonus> bonuses)
            {
                if (bonuses.Count != 2)
                    return false;

                var left = bonuses[0];
                var right = bonuses[1];


                List<CurrentRewardItemContext> localLeft = new List<CurrentRewardItemContext>();
                foreach (var content in left.Content)
                {
                    localLeft.Add(new CurrentRewardItemContext().Set(content));
                }
                Left.Set(localLeft);

                List<CurrentRewardItemContext> localRight = new List<CurrentRewardItemContext>();
                foreach (var content in right.Content)
                {
                    localRight.Add(new CurrentRewardItemContext().Set(content));
                }
                Right.Set(localRight);

                return true;
            }
        }

        #endregion
    }

}
