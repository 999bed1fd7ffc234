/*
 * Backs the main scene's bottom HUD bar. It turns the current user's read-only model into bindable
 * counters, flags, timers and animator triggers, and turns button clicks into opened forms,
 * popups, troop orders and invitation commands. Refresh recomputes the badges from one
 * UserReadContext, while RefreshOnNormalized redoes only the parts that depend on a visited
 * player. When AppModel.ResidentUserContext holds another player's sector, the offensive,
 * defensive and diplomatic panels act on that player, and CheckBooleansPropsStates keeps the three
 * panels mutually exclusive. Chat tab selection is kept in step between ChatBriefControl,
 * _avaliableChatRooms and AppModel.Chat.ActiveRoomTabIndex.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Assets.Model.Base;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Common.Logging;
using Assets.Model.Base.Common.Misc;
using Assets.Model.Base.Common.Notification;
using Assets.Model.Base.Common.Settings;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Hero.Data;
using Assets.Model.Base.Gameplay.Map;
using Assets.Model.Base.Gameplay.Messages.Data;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Users.Data;
using Assets.Model.Base.Gameplay.Troops;
using Assets.Model.Base.Gameplay.Units;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Controls.MainScene.Map;
using Assets.ViewModel.Base.Forms;
using Assets.ViewModel.Base.Forms.Chat;
using Assets.ViewModel.Base.Forms.Hero;
using Assets.ViewModel.Base.Popups;
using Assets.ViewModel.Base.Forms.TradeGateway;
using Assets.Views.Base.Forms;
using Assets.Model.Base.Gameplay.Quests.Data;
using Assets.Model.Base.Gameplay.Clan.Data;
using Assets.Model.Base.Gameplay.Alliances.Commands;
using Assets.Model.Base.Gameplay.Alliances.Data;
using Assets.Model.Base.Gameplay.Clan.Commands;
using Assets.Model.Base.Gameplay.UserInteractions;
using Assets.Model.Base.Gameplay.Chat;
using Assets.ViewModel.Base.Forms.Clans;
using Assets.ViewModel.Base.Forms.CommandCenter;
using Assets.ViewModel.Base.Forms.Mail;
using Assets.ViewModel.Base.Forms.PromoQuests;
using Assets.ViewModel.Base.Forms.Radar;
using Assets.ViewModel.Base.Forms.Rating;
using Assets.ViewModel.Base.Forms.ScientificCenter;
using Assets.Model.Base.Gameplay.Common.SceneObjects;
using Assets.Model.Base.Gameplay.Alliances;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay.Users.Notes;
using Assets.Model.Base.Network.GameServer;

namespace Assets.ViewModel.Base.Controls.MainScene
{
    public class BottomMenuContext : RefreshableContext
    {
        #region [  Properties  ]

        /// <summary>
        /// Building id and level are passed together to Sector.HasActiveBuilding whenever
        /// ConsulCanBeSent is computed.
        /// </summary>
        private const int ConsulateBuildingId = 101;
        private const int ConsulateBuildingLevel = 1;

        public int ChatItemsCount = 2;
        public readonly IntProperty UnreadDialogsCount = new IntProperty();
        /// <summary>
        /// Adviser report counters filled by OnMessagesChanged; the social one covers trade and
        /// diplomatic reports through a combined flag value.
        /// </summary>
        public readonly IntProperty UnreadMilitaryReportsCount = new IntProperty();
        public readonly IntProperty UnreadSocialReportsCount = new IntProperty();
        public readonly IntProperty UnreadScientificReportsCount = new IntProperty();
        /// <summary>
        /// Set from AppViewModel.Support.SupportReplyCount on each Refresh, while NewsCount comes
        /// from the unread global messages.
        /// </summary>
        public readonly IntProperty SupportRepliesCount = new IntProperty();
        public readonly IntProperty NewsCount = new IntProperty();

        //promotions
        public readonly BoolProperty ShowDailyQuestsButton = new BoolProperty();

        public readonly IntProperty CompletedPersonalQuestsCount = new IntProperty();

        /// <summary>
        /// The animator triggers in this class are set to 1 when their button has something to show
        /// and to 0 otherwise.
        /// </summary>
        public readonly AnimatorTriggerProperty CompletedPersonalQuestsAnimTriggerId =
            new AnimatorTriggerProperty();


        public readonly IntProperty SimpleQuestsCompletedCount = new IntProperty();
        public readonly AnimatorTriggerProperty SimpleQuestsAnimTriggerId = new AnimatorTriggerProperty();


        public readonly BoolProperty ShowPromoQuestsButton = new BoolProperty();
        public readonly BoolProperty IsNewPromoQuestExist = new BoolProperty();
        public readonly IntProperty CompletedPromoQuestCount = new IntProperty();
        /// <summary>
        /// Seconds until the deadline of the first unfinished promotion quest that has one; left
        /// unchanged when there is no such quest.
        /// </summary>
        public readonly DoubleProperty PromotionsTimer = new DoubleProperty();


        public readonly BoolProperty ShowTreasureButton = new BoolProperty();
        /// <summary>
        /// Seconds until the first treasure quest's deadline; left unchanged when there is no
        /// treasure or it has no deadline.
        /// </summary>
        public readonly DoubleProperty TreasureTimer = new DoubleProperty();
        public readonly AnimatorTriggerProperty PromoQuestsAnimTriggerId = new AnimatorTriggerProperty();

        public readonly BoolProperty ShowGlobalMissionsButton = new BoolProperty();
        /// <summary>
        /// Smallest positive countdown among global missions, measured to the start for upcoming
        /// missions and to the deadline otherwise; 0 when no mission qualifies.
        /// </summary>
        public readonly DoubleProperty GlobalMissionsTimer = new DoubleProperty();
        public readonly BoolProperty GlobalMissionsRedLabelShow = new BoolProperty();
        public readonly IntProperty GlobalMissionsCompleteCount = new IntProperty();
        public readonly BoolProperty GlobalMissionsCompletedLabelShow = new BoolProperty();
        public readonly AnimatorTriggerProperty GlobalMissionsAnimTriggerId = new AnimatorTriggerProperty();


        public readonly BoolProperty ShowClansButton = new BoolProperty();

        public readonly BoolProperty ShowUnitShopButton = new BoolProperty();
        
        /// <summary>
        /// Filled from GetAggressiveActionsCount for robberies and missile strikes, both on Refresh
        /// and on RefreshOnNormalized.
        /// </summary>
        public readonly StringProperty AvailaibleRobberiesCount = new StringProperty();
        public readonly StringProperty MissileStrikesCount = new StringProperty();

        /// <summary>
        /// Whether the visited player can be robbed or attacked; these are recalculated only while
        /// a resident is being viewed, so the last values remain after returning to one's own
        /// sector.
        /// </summary>
        public readonly BoolProperty RobberyIsAvailaible = new BoolProperty();
        public readonly BoolProperty AttackIsAvailaible = new BoolProperty();

        /// <summary>
        /// Diplomatic panel flags for the visited player. Refresh and OnDiplomaticClicked compute
        /// them with slightly different rules: only the click also excludes friends and copes with
        /// a note that is not loaded.
        /// </summary>
        public readonly BoolProperty CanBeInvitedToClan = new BoolProperty();
        public readonly BoolProperty ConsulCanBeSent = new BoolProperty();

        public readonly HeroStatusContext HeroStatus = new HeroStatusContext(HeroStatusContext.HeroStatusLocation.SectorHud);

        /// <summary>
        /// Stays false until the sector scene has loaded for the first time; until then
        /// OnChatIndexSelected ignores selection events.
        /// </summary>
        private bool _allowToHandleOnChatIndexSelected;

        /// <summary>
        /// After any panel click, at most one of these three flags is true, because
        /// CheckBooleansPropsStates clears the other two.
        /// </summary>
        public readonly BoolProperty IsOffenciveShown = new BoolProperty();
        public readonly BoolProperty IsDefensiveShown = new BoolProperty();
        public readonly BoolProperty IsDiplomaticShown = new BoolProperty();
        
        public readonly BeginnerUserControlContext BeginnerUser = new BeginnerUserControlContext();

        public readonly BoolProperty ShowLoyalityButton = new BoolProperty();

        public readonly BoolProperty ShowRadarButton = new BoolProperty();

        public readonly BoolProperty SessionChestVisible = new BoolProperty();
        public readonly IntProperty OwnItemsCount = new IntProperty();

        /// <summary>
        /// Read from AppViewModel.SceneManager.MainSceneContext.CrossPromo while this context is
        /// constructed, so that context must already be available at that point.
        /// </summary>
        public readonly BoolProperty ShowCrossPromo = AppViewModel.SceneManager.MainSceneContext.CrossPromo.PromoAvailable;


        /// <summary>
        /// Number of moving troops aimed at this user with an occupation, robbery or reinforcement
        /// order; see UpdateCommandCenterBadge.
        /// </summary>
        public readonly LongProperty MovingUnitsCount = new LongProperty();
        /// <summary>
        /// Text in the form "free/total", for example "2/5" for two idle workers out of five.
        /// </summary>
        public readonly StringProperty WorkersAvaliableCount = new StringProperty();
        public readonly StringProperty TechWorkersAvaliableCount = new StringProperty();

        /// <summary>
        /// Updated only while the user has an alliance with a wall; otherwise it keeps its last
        /// value.
        /// </summary>
        public readonly IntProperty ClanBoardUnreadEventsCount = new IntProperty();

        /// <summary>
        /// ChatBriefControl follows the order of _avaliableChatRooms, so a tab index here is also
        /// an index into that list. Rooms holds the same rooms in reverse order.
        /// </summary>
        public readonly Collection<ChatBriefControlContext> ChatBriefControl = new Collection<ChatBriefControlContext>();
        public readonly Collection<ActiveRoomIndicatorContext> Rooms = new Collection<ActiveRoomIndicatorContext>();
        public readonly IntProperty SelectedChatRoom = new IntProperty();
        /// <summary>
        /// Sorted list of the chat rooms shown in the bar. UpdateChatRooms rebuilds it, and it is
        /// used to map ActiveRoomTabIndex back to a tab index.
        /// </summary>
        private List<ChatManager.RoomTabType> _avaliableChatRooms = new List<ChatManager.RoomTabType>();
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        #endregion

        #region [  Methods  ]

        /// <summary>
        /// The loyalty button is evaluated once here, not on Refresh, and only when the loyalty
        /// feature flag is on; otherwise this class never sets ShowLoyalityButton.
        /// </summary>
        protected override void Initialize(UserReadContext user)
        {
            if (AppModel.Settings.Features.LoyaltyProgramEnabled)
            {
                InitLoyaltyButton(user);
            }
        }

        /// <summary>
        /// Lists the model events this context subscribes to through Subscriber, so a new badge
        /// source needs its event enabled here. EnableOnNormalized goes with the
        /// RefreshOnNormalized override.
        /// </summary>
        protected override void Subscribe(UserReadContext user)
        {
            Subscriber.Enable(user.Messages.OnMessagesChanged);
            Subscriber.Enable(AppViewModel.Support.OnReplyCountChange);
            Subscriber.Enable(AppModel.Chat.OnRoomsCountChanged);
            // The alliance change event is enabled only if, at subscription time, the user has an
            // alliance whose data is still loading.
            if (user.Alliance.HasAlliance && user.Alliance.IsLoading)
                Subscriber.Enable(user.Alliance.OnChanged);
            Subscriber.Enable(user.Alliance.Wall.MessagesCollectionChanged);
            Subscriber.Enable(user.Alliance.Wall.MessagesReadChanged);
            Subscriber.Enable(user.Items.ItemsChanged);

            Subscriber.Enable(user.Quests.DailyQuestsChanged);
            Subscriber.Enable<QuestState>(user.Quests.QuestStateChanged);

            Subscriber.Enable<Unit>(user.Units.OnUnitAdded);
            Subscriber.Enable<Unit>(user.Units.OnUnitRemoved);
            Subscriber.Enable<Unit>(user.Units.OnUnitStateChanged);

            Subscriber.Enable(user.Workers.OnChanged);

            Subscriber.Enable<SceneObject>(user.Sector.OnBuildingFinished);
            Subscriber.Enable(user.Hero.StatusChanged);
            Subscriber.EnableOnNormalized();
        }

        /// <summary>
        /// Recomputes the badges from one read context. The calls before the resident check always
        /// run; everything after it runs only while another player's sector is being viewed and
        /// that player's note is available.
        /// </summary>
        protected override void Refresh(UserReadContext user)
        {
            OnMessagesChanged(user);

            UpdateWorkers(user);

            SupportRepliesCount.Set(AppViewModel.Support.SupportReplyCount);
            NewsCount.Set(user.Messages.GetGlobalMessagesUnreadCount());

            // Daily quests unlock at the account level set in static data. For example, with a
            // minimum of 5, a level-4 account keeps the button hidden.
            ShowDailyQuestsButton.Set(user.RawGameData.Account.Level >= StaticData.Current.DailyQuestData.DailyQuestMinUserLevel);

            GetCountOfComplitedDailyQuests(user);
            UpdateSimpleQuestsData(user);
            UpdatePromotionsData(user);
            UpdateGlobalMissionsData(user);
            OwnItemsCount.Set(user.Items.GetItemsCount());
            UpdateCommandCenterBadge(user);

            ShowClansButton.Set(user.RawGameData.Account.Level >= StaticData.Current.AllianceData.MinimumMemberLevel);

            UpdateAvailaibleRobberiesAndMissileStrikesCount(user);
            // The unread count is touched only when a wall exists; without one, the previous count
            // is kept.
            if (user.Alliance.HasAlliance && user.Alliance.Wall.HasWall)
            {
                ClanBoardUnreadEventsCount.Set(user.Alliance.Wall.GetUnreadCount());
            }

            // The unit shop and radar buttons follow the built state of their building. When the
            // building is absent, the flag keeps its earlier value.
            if (user.Sector.HasAnyBuilding(SceneObjectType.Unitshop))
            {
                ShowUnitShopButton.Set(user.Sector.GetBuildingByType(SceneObjectType.Unitshop).IsBuilt);
            }

            if (user.Sector.HasAnyBuilding(SceneObjectType.Radar))
            {
                ShowRadarButton.Set(user.Sector.GetBuildingByType(SceneObjectType.Radar).IsBuilt);
            }

            UpdateChatRooms(user);

            // From here on the values describe the visited player, so nothing below runs on one's
            // own sector.
            var currentUser = AppModel.ResidentUserContext;

            if (currentUser == null || !currentUser.IsResident)
                return;
            // A missing note also stops the update, leaving the interaction and diplomacy flags as
            // they were.
            UserNote userNote = AppModel.UserNotes[currentUser.Id];
            if (userNote == null)
                return;
            UpdateInteractionProperties(user, userNote);
            // True only if the user has an alliance and a rank value of at most Deputy, and the
            // alliance has room, counting non-trainees only. The visited player must also meet the
            // minimum level and not already be a member. Example: a limit of 20 with 19 regular
            // members and 3 trainees still allows an invite.
            CanBeInvitedToClan.Set(user.Alliance.HasAlliance
                                   && user.Alliance.CurrentMember.RankId <= AllianceMemberRankId.Deputy
                                   && user.Alliance.Membership.Members.Count(m => m.RankId != AllianceMemberRankId.Trainee)
                                   < user.Alliance.Membership.MembersLimit
                                   && userNote.Level >= StaticData.Current.AllianceData.MinimumMemberLevel
                                   && user.Alliance.Membership.Members.Where(member => member.UserId == userNote.Id).FirstOrDefault() == null);
            ClanMember clanUser = user.Clan.Members.Where(member => member.UserId == userNote.Id).FirstOrDefault();
            // Requires the visited player to be outside the user's clan, and the consulate
            // building to be active at ConsulateBuildingLevel in the user's sector.
            ConsulCanBeSent.Set(clanUser == null && user.Sector.HasActiveBuilding(ConsulateBuildingId, ConsulateBuildingLevel));
        }

        /// <summary>
        /// A lighter refresh that recomputes only the attack and robbery flags and counters; like
        /// Refresh, it leaves them alone on one's own sector.
        /// </summary>
        protected override void RefreshOnNormalized(UserReadContext user)
        {
            var currentUser = AppModel.ResidentUserContext;

            if (currentUser == null || !currentUser.IsResident)
                return;
            UserNote userNote = AppModel.UserNotes[currentUser.Id];
            if (userNote == null)
                return;
            UpdateInteractionProperties(user, userNote);
            UpdateAvailaibleRobberiesAndMissileStrikesCount(user);
        }


        /// <summary>
        /// Subscriptions made here are undone in OnDisabled; the two methods must stay paired, or
        /// handlers would pile up on repeated enabling.
        /// </summary>
        protected override void OnEnabled()
        {
            AppModel.Chat.OnRoomChanged.Subscribe(OnRoomChanged);
            AppViewModel.OnSceneFirstTimeLoaded += AppViewModelOnOnSceneFirstTimeLoaded;
        }

        protected override void OnDisabled()
        {
            AppModel.Chat.OnRoomChanged.Unsubscribe(OnRoomChanged);
            AppViewModel.OnSceneFirstTimeLoaded -= AppViewModelOnOnSceneFirstTimeLoaded;
        }

        /// <summary>
        /// Sets fixed sample counters and leaves every other property untouched.
        /// </summary>
        protected override void RefreshFake()
        {
            UnreadDialogsCount.Set(3);
            UnreadMilitaryReportsCount.Set(5);
            UnreadSocialReportsCount.Set(0);
            UnreadScientificReportsCount.Set(7);
        }

        #endregion

        private void UpdateAvailaibleRobberiesAndMissileStrikesCount(UserReadContext user)
        {
            AvailaibleRobberiesCount.Set(user.Interactions.GetAggressiveActionsCount(ActionType.Robbery));
            MissileStrikesCount.Set(user.Interactions.GetAggressiveActionsCount(ActionType.MissileStrike));
        }

        /// <summary>
        /// A treasure quest takes priority: while one exists, the promo button is hidden even if
        /// promotion quests are available.
        /// </summary>
        private void UpdatePromotionsData(UserReadContext user)
        {
            var treasures = user.Quests.GetQuestsByGroup(QuestGroup.TreasureQuest);
            var isTreasureExist = treasures.Count > 0;
            var promoQuests = user.Quests.GetSortedPromotionQuests();

            ShowTreasureButton.Set(isTreasureExist);

            ShowPromoQuestsButton.Set(!isTreasureExist && promoQuests.Count > 0);

            if (isTreasureExist)
            {
                // Only the first treasure key drives the timer. For example, a deadline 300
                // seconds after ServerTime.UtcNow gives 300.
                DateTime? date = treasures.Keys.ToList()[0].TimeDeadline;
                if (date.HasValue)
                    TreasureTimer.Set((date.Value - AppModel.ServerTime.UtcNow).TotalSeconds);
            }


            // Takes the first entry in the sorted order that is unfinished and has a deadline,
            // then stops.
            foreach (QuestState promo in promoQuests)
            {
                if (!promo.TimeDeadline.HasValue || promo.IsCompleted)
                    continue;

                PromotionsTimer.Set((promo.TimeDeadline.Value - AppModel.ServerTime.UtcNow).TotalSeconds);
                break;
            }
        }

        private void UpdateChatRooms(UserReadContext user)
        {
            // None entries are dropped and the rest are ordered by enum value, so the tab order
            // does not depend on the order GetAvailableRooms returns.
            _avaliableChatRooms = AppModel.Chat.GetAvailableRooms(user)
                                           .Where(
                                               roomTabType => roomTabType != ChatManager.RoomTabType.None)
                                           .OrderBy(roomTabType => roomTabType).ToList();

            ChatBriefControl.Set(_avaliableChatRooms.Select(roomTabType => new ChatBriefControlContext(roomTabType)));
            // Reverse gives the indicator strip the opposite order to the tabs.
            Rooms.Set(_avaliableChatRooms.Select(roomTabType => new ActiveRoomIndicatorContext(roomTabType)).Reverse());

            // Re-selects the tab of the active room after the collection is rebuilt.
            SelectedChatRoom.Set(ChatBriefControl.FindIndex(r => AppModel.Chat.ActiveRoomTabIndex == r.Room));
        }

        private void UpdateSimpleQuestsData(UserReadContext user)
        {
            var completedQuestscount = user.Quests.GetCommonCompletedQuests().Count();
            SimpleQuestsCompletedCount.Set(completedQuestscount);
            // The trigger is 1 when at least one common quest is completed.
            SimpleQuestsAnimTriggerId.Set(completedQuestscount > 0 ? 1 : 0);
        }

        private void UpdateGlobalMissionsData(UserReadContext user)
        {
            var missions = user.Quests.GetSortedGlobalMissions();
            ShowGlobalMissionsButton.Set(missions.Count > 0);
            // The label and trigger properties are updated only while missions exist; with none,
            // they keep their last values and only the button and the timer change.
            if (ShowGlobalMissionsButton.Value)
            {
                GlobalMissionsCompleteCount.Set(missions.Count(i => i.IsCompleted));

                // The red label marks new missions only while none is completed. Once every
                // mission is completed, for example 3 of 3, the completed label shows instead.
                GlobalMissionsRedLabelShow.Set(GlobalMissionsCompleteCount.Value == 0 && missions.Count(i => i.IsNew) > 0);
                GlobalMissionsCompletedLabelShow.Set(GlobalMissionsCompleteCount.Value == missions.Count);
                GlobalMissionsAnimTriggerId.Set(GlobalMissionsRedLabelShow.Value || GlobalMissionsCompleteCount.Value > 0 ? 1 : 0);
            }

            // Starts at 0, which is also the value published when no mission has a positive
            // countdown.
            double minTimer = 0;
            if (missions.Count > 0)
            {
                // Upcoming missions count down to their start and running ones to their deadline;
                // entries with no deadline, or with a countdown already at 0, are skipped.
                // Example: an upcoming mission with TimeToStart 120 and a running one with
                // TimeToDeadLine 3600 give 120.
                var missionsWithTask = missions.Where(i => i.TimeDeadline.HasValue && (i.IsUpcoming ? i.TimeToStart > 0 : i.TimeToDeadLine > 0));
                if (missionsWithTask.Count() > 0)
                {
                    minTimer = missionsWithTask.Min(i => i.IsUpcoming ? i.TimeToStart : i.TimeToDeadLine);
                }
            }
            GlobalMissionsTimer.Set(minTimer);
        }

        /// <summary>
        /// Counts moving troops whose target is this user and whose order is occupation, robbery or
        /// reinforcement. Intelligence and missile strike orders are not counted, nor are troops
        /// without a payload.
        /// </summary>
        private void UpdateCommandCenterBadge(UserReadContext user)
        {
            var unitsList = user.Units.GetUnits(UnitFilterTypeId.Troops, UnitFilterStateId.Moving, UnitFilterOwnerId.Any,
                                        TroopsOrderId.All);

            long movingUnitsCount = 0;
            foreach (var unit in unitsList)
            {
                if (unit.TargetUserId == user.Id && unit.TroopsPayload != null)
                {
                    if (unit.TroopsPayload.Order == TroopsOrderId.Occupation ||
                        unit.TroopsPayload.Order == TroopsOrderId.Robbery ||
                        unit.TroopsPayload.Order == TroopsOrderId.Reinforcement)
                        movingUnitsCount++;
                }
            }
            MovingUnitsCount.Set(movingUnitsCount);
        }

        private void UpdateWorkers(UserReadContext user)
        {
            // Example: 2 free workers out of 5 available gives "2/5"; researchers show free over
            // regular researchers.
            WorkersAvaliableCount.Set(string.Format("{0}/{1}", user.Workers.FreeWorkersCount, user.Workers.AvailableCount));
            TechWorkersAvaliableCount.Set(string.Format("{0}/{1}", user.Workers.FreeResearchersCount, user.Workers.RegularResearchersCount));
        }

        private void OnMessagesChanged(UserReadContext user)
        {
            UnreadDialogsCount.Set(user.Messages.UnreadDialogsCount);
            UnreadMilitaryReportsCount.Set(user.Messages.GetUnreadAdviserReportsCount(AdviserTypeId.Military));
            // The two adviser types are combined into one flag value, so a single call counts
            // both.
            UnreadSocialReportsCount.Set(user.Messages.GetUnreadAdviserReportsCount(AdviserTypeId.Trade | AdviserTypeId.Diplomatic));
            UnreadScientificReportsCount.Set(user.Messages.GetUnreadAdviserReportsCount(AdviserTypeId.Scientific));
        }

        private void InitLoyaltyButton(UserReadContext user)
        {
            // Shown when loyalty data exists, the current day is within the program length, and
            // there is either no previous sign-in or its day-of-month differs from the server's
            // current day-of-month.
            ShowLoyalityButton.Set(user.LoyalityProgram.HasData &&
                user.LoyalityProgram.CurrentDay <= user.LoyalityProgram.LoyalityDaysCount
                && (!user.Experience.PrevSignInTime.HasValue || !user.Experience.PrevSignInTime.Value.Day.Equals(AppModel.ServerTime.UtcNow.Day)));
        }

        /// <summary>
        /// Besides counting completed daily quests, this also fills the promo quest counters and
        /// their trigger.
        /// </summary>
        private void GetCountOfComplitedDailyQuests(UserReadContext user)
        {
            List<QuestState> dailyQuests = user.Quests.GetDailyQuests().ToList();
            int completedDailyQuests = 0;
            foreach (QuestState state in dailyQuests)
            {
                if (state.StateId == QuestStateId.Completed)
                    completedDailyQuests++;
            }
            var promoQuestsWithCustomQuests = user.Quests.GetPromotionQuests();
            CompletedPromoQuestCount.Set(promoQuestsWithCustomQuests.Count(i => i.Key.IsCompleted));
            // The "new" mark shows only while some promotion quest is unread and none is
            // completed; once one is completed, the completed count takes its place.
            IsNewPromoQuestExist.Set(promoQuestsWithCustomQuests.Count(i => !i.Key.IsRead) > 0 && CompletedPromoQuestCount.Value < 1);
            PromoQuestsAnimTriggerId.Set(IsNewPromoQuestExist || CompletedPromoQuestCount > 0 ? 1 : 0);
            CompletedPersonalQuestsCount.Set(completedDailyQuests);
            CompletedPersonalQuestsAnimTriggerId.Set(completedDailyQuests > 0 ? 1 : 0);
        }

        private void UpdateInteractionProperties(UserReadContext user, UserNote userNote)
        {
            // The attack check gets null as its second argument, while the robbery check gets the
            // reading user.
            AttackIsAvailaible.Set(AppModel.UserNotes.CanAttackThisUser(userNote, null));
            RobberyIsAvailaible.Set(AppModel.UserNotes.CanRobThisUser(user, userNote));
        }

        /// <summary>
        /// Toggles the clicked panel's flag and clears the other two, since an expression of the
        /// form !x &amp;&amp; x is always false.
        /// </summary>
        private void CheckBooleansPropsStates(BoolProperty change, BoolProperty checkedFirst, BoolProperty checkedSecond)
        {
            change.Set(!change.Value);
            checkedFirst.Set(!checkedFirst.Value && checkedFirst.Value);
            checkedSecond.Set(!checkedSecond.Value && checkedSecond.Value);
        }

        /// <summary>
        /// Refreshes attack and robbery availability from a fresh read before toggling the
        /// offensive panel; does nothing on one's own sector.
        /// </summary>
        public void OnOffensiveClicked()
        {
            var currentUser = AppModel.ResidentUserContext;
            if(currentUser == null || !currentUser.IsResident)
                return;

            UserNote userNote = AppModel.UserNotes[currentUser.Id];
            // The read context is disposed before the panel is toggled.
            using (var user = AppModel.ReadUser())
            {
                UpdateInteractionProperties(user, userNote);
            }
            

            CheckBooleansPropsStates(IsOffenciveShown, IsDefensiveShown, IsDiplomaticShown);
        }

        /// <summary>
        /// Only toggles the defensive panel; unlike the other two handlers, it has no resident
        /// check and recomputes nothing.
        /// </summary>
        public void OnDefensiveClicked()
        {
            CheckBooleansPropsStates(IsDefensiveShown, IsOffenciveShown, IsDiplomaticShown);
        }


        public void OnDiplomaticClicked()
        {
            var currentUser = AppModel.ResidentUserContext;
            if (currentUser == null || !currentUser.IsResident)
                return;

            using (var user = AppModel.ReadUser())
            {
                // A note that is not loaded yet offers neither option; the panel still toggles.
                UserNote userNote = AppModel.UserNotes[currentUser.Id];

                // The note status is used below to keep friends from being offered a consul.
                var currentUserStatus = AppModel.UserNotes.GetUserNoteStatus(userNote, user);

                CanBeInvitedToClan.Set(userNote != null && user.Alliance.HasAlliance
                                       && user.Alliance.CurrentMember.RankId <= AllianceMemberRankId.Deputy
                                       && user.Alliance.Membership.Members.Count(m => m.RankId != AllianceMemberRankId.Trainee)
                                       < user.Alliance.Membership.MembersLimit
                                       && userNote.Level >= StaticData.Current.AllianceData.MinimumMemberLevel
                                       && user.Alliance.Membership.Members.Where(member => member.UserId == userNote.Id).FirstOrDefault() == null);
                // Unlike the version in Refresh, this one also excludes friends.
                ConsulCanBeSent.Set(
                    userNote != null && currentUserStatus != UserNote.UserNoteStatus.Friend
                    && user.Sector.HasActiveBuilding(ConsulateBuildingId, ConsulateBuildingLevel)
                    &&
                    user.Clan.Members.Where(member => member.UserId == userNote.Id).FirstOrDefault() == null);
            }

            CheckBooleansPropsStates(IsDiplomaticShown, IsOffenciveShown, IsDefensiveShown);
        }

        /// <summary>
        /// Closes all three action panels at once.
        /// </summary>
        public void ClickOutside()
        {
            IsOffenciveShown.Set(false);
            IsDefensiveShown.Set(false);
            IsDiplomaticShown.Set(false);
        }

        #region BottomButtons
        public void OnShowRadarClick()
        {
            Log.Debug("OnShowRadarClick");
            AppViewModel.Forms.Open(FormType.RadarForm, new RadarContext.State { TabToOpen = RadarContext.Tab.RadarLocations });
        }

        public void OnGoToMapClick()
        {
            Log.Debug("OnGoToMapClick");

            // The visited sector's map position is read before ResidentUserContext is cleared;
            // after that it would be lost, and the map would open without a scroll target.
            MapPos scrollTo = null;
            if (AppModel.ResidentUserContext != null)
                scrollTo = AppModel.ResidentUserContext.MapPos;

            AppModel.ResidentUserContext = null;
            if (scrollTo != null)
                AppViewModel.SceneManager.OpenMap(scrollTo, GlobalMapContext.GlobalMapStates.Normal, true);
            else
                AppViewModel.SceneManager.OpenMap(GlobalMapContext.GlobalMapStates.Normal, true);
            AppModel.Advertising.TryReportAccessToGlobalMap();
        }

        public void OnGoToSectorClick()
        {
            Log.Debug("OnGoToSectorClick");

            // The resident is cleared before the reload, so the properties in this class that
            // depend on a visited player stop updating.
            AppModel.ResidentUserContext = null;

            AppViewModel.SceneManager.ReloadSector();
        }

        public void OnShowRatingClick()
        {
            Log.Debug("OnShowRatingClick");

            AppViewModel.Forms.Open(FormType.RatingsForm, new RatingsContext.State());
        }

        public void OnShowBlackMarketClick()
        {
            Log.Debug("OnShowBlackMarketClick");

            AppViewModel.Forms.Open(FormType.BlackMarketForm, null);
        }

        public void OnShowBuildingShopClick()
        {
            Log.Debug("OnShowBuildingShopClick");

            AppViewModel.Forms.Open(FormType.BuildingShopForm, null);
        }

        public void OnShowDepositoryClick()
        {
            Log.Debug("OnShowDepositoryClick");

            AppViewModel.Forms.Open(FormType.DepositoryForm, null);
        }

        public void OnShowClansClick()
        {
            Log.Debug("OnShowClansTdrClick");

            AppViewModel.Forms.Open(FormType.ClanForm, new ClanContext.State());
        }

        public void OnShowUnitShopClick()
        {
            Log.Debug("OnShowUnitShopClick");

            AppViewModel.Forms.Open(FormType.UnitShopForm, null);
        }

        public void OnShowTechnologiesClick()
        {
            Log.Debug("OnShowTechnologyFormClick");

            AppViewModel.Forms.Open(FormType.TechnologyFormTdr, new TechnologyFormContextTdr.State());
        }

        public void OnShowCommandCenterClick()
        {
            Log.Debug("OnShowCommandCenterClick");

            AppViewModel.Forms.Open(FormType.CommandCenterForm, new CommandCenterContext.State());
        }

        public void OnShowSettingsClick()
        {
            Log.Debug("OnShowSettingsClick");

            AppViewModel.Forms.Open(FormType.SettingsForm, null);
        }

        public void OnShowChatClick()
        {
            Log.Debug("OnShowChatClick");

            AppViewModel.Forms.Open(FormType.ChatForm, null);
        }

        public void OnShowMailClick()
        {
            Log.Debug("OnShowMailClick");

            AppViewModel.Forms.Open(FormType.MailForm, null);
        }

        public void OnShowAdvisersClick()
        {
            Log.Debug("OnShowAdvisersClick");

            AppViewModel.Forms.Open(FormType.AdvisersForm, null);
        }

        public void OnLoyaltyClick()
        {
            Log.Debug("OnLoyaltyClick");

            AppModel.LoyaltyManager.TryShow();
        }

        public void OnDailiesClick()
        {
            Log.Debug("OnDailiesClick");

            AppViewModel.Forms.Open(FormType.DailyQuestsForm, null);
        }

        public void OnQuestsClick()
        {
            Log.Debug("OnQuestsClick");

            AppViewModel.Forms.Open(FormType.QuestForm, null);
        }

        public void OnPromoQuestsClick()
        {
            Log.Debug("OnPromoQuestsClick");

            AppViewModel.Forms.Open(FormType.PromoQuestsForm, null);
        }

        /// <summary>
        /// Looks up the first treasure quest in a short read and opens its form after the read
        /// context is disposed. A value of -1 marks that no treasure exists, and then nothing
        /// opens.
        /// </summary>
        public void OnTreasureClick()
        {
            Log.Debug("OnTreasureClick");

            int treasureId;
            using (var user = AppModel.ReadUser())
            {
                var treasures = user.Quests.GetQuestsByGroup(QuestGroup.TreasureQuest);
                treasureId = treasures.Count > 0 ? treasures.Values.ElementAt(0).PrototypeId : -1;
            }

            if (treasureId != -1)
            {
                AppViewModel.Forms.Open(FormType.TreasureForm, new TreasureContext.State(treasureId));
            }
        }

        public void OnGlobalMissionsClick()
        {
            Log.Debug("OnGlobalMissionsClick");

            AppViewModel.Forms.Open(FormType.GlobalMissionForm, null);
        }

        /// <summary>
        /// Reports the open event before showing the popup for the current promo.
        /// </summary>
        public void OnCrossPromoClick()
        {
            AppModel.CrossPromos.SendOpenEvent();
            AppViewModel.Popups.Open(PopupType.CrossPromoPopup,
                new CrossPromoPopupContext.State { CrossPromo = AppModel.CrossPromos.Current });
        }

        #endregion
        #region  OffenciveButtons block


        /// <summary>
        /// Checks the order against the visited player through CheckAction. The callback re-reads
        /// the resident in OpenTroopsSending, so if the user has left that sector by the time it
        /// runs, nothing opens.
        /// </summary>
        private void TrySendTroops(TroopsOrderId orderId)
        {
            var currentUser = AppModel.ResidentUserContext;
            if (currentUser == null || !currentUser.IsResident)
                return;
            using (var user = AppModel.ReadUser())
            {
                AppViewModel.UserInteractions.CheckAction(user, MapObjectTypeId.UserOrLocation, currentUser.Id, orderId, result =>
                    {
                        if (!result)
                            return;
                        OpenTroopsSending(orderId);
                    });
            }
        }

        /// <summary>
        /// Each of these methods wraps TrySendTroops with one troop order; missile strikes use
        /// MissileStrike1.
        /// </summary>
        public void RobResident()
        {
            TrySendTroops(TroopsOrderId.Robbery);
        }

        public void ReconResident()
        {
            TrySendTroops(TroopsOrderId.Intelligence);
        }

        public void InvadeResident()
        {
            TrySendTroops(TroopsOrderId.Occupation);
        }

        public void ReinforceResident()
        {
            TrySendTroops(TroopsOrderId.Reinforcement);
        }

        public void MissileStrikeResident()
        {
            TrySendTroops(TroopsOrderId.MissileStrike1);
        }

        #endregion

        #region  DefensiveButtons block

        /// <summary>
        /// Needs the interaction check for a reinforcement order to pass, and a trade gateway in
        /// the user's sector. Without the gateway, a notification pointing to the building shop is
        /// shown instead of the form.
        /// </summary>
        public void SendDrawingToResident()
        {
            var residentUser = AppModel.ResidentUserContext;

            if (residentUser == null || !residentUser.IsResident)
                return;
            // The id is captured now: leaving the base disposes residentUser before the callback.
            long targetId = residentUser.Id;
            using (var user = AppModel.ReadUser())
            {
                AppViewModel.UserInteractions.CheckAction(user, MapObjectTypeId.UserOrLocation, residentUser.Id,
                    TroopsOrderId.Reinforcement, result =>
                        {
                            if (!result)
                                return;
                            // A new read context is taken inside the callback instead of reusing
                            // the outer one.
                            using (var readOnlyUser = AppModel.ReadUser())
                            {
                                if (!readOnlyUser.Sector.HasAnyBuilding(SceneObjectType.GatewayTrade))
                                {
                                    AppModel.Notifications.Push("forms-formBlackMarket-specialOfferItemRendererView-tradeGateRequieredText",
                                        NotificationGroupId.Building, NotificationTransitionType.BuildingShopFormCommandTab);

                                    return;
                                }

                            }
                            AppViewModel.Forms.Open(FormType.SendDrawingsForm,
                                new SendDrawingsFormContext.State { TargetUserId = targetId });
                        });
            }
        }

        /// <summary>
        /// Same flow as SendDrawingToResident, but it opens the resources form.
        /// </summary>
        public void SendResourcesToResident()
        {
            var residentUser = AppModel.ResidentUserContext;

            if (residentUser == null || !residentUser.IsResident)
                return;
            // Captured for the same reason as in SendDrawingToResident.
            long targetId = residentUser.Id;
            using (var user = AppModel.ReadUser())
            {
                AppViewModel.UserInteractions.CheckAction(user, MapObjectTypeId.UserOrLocation, residentUser.Id, TroopsOrderId.Reinforcement, result =>
                    {
                        if (!result)
                            return;
                        using (var readOnlyUser = AppModel.ReadUser())
                        {
                            if (!readOnlyUser.Sector.HasAnyBuilding(SceneObjectType.GatewayTrade))
                            {
                                AppModel.Notifications.Push("forms-formBlackMarket-specialOfferItemRendererView-tradeGateRequieredText",
                                    NotificationGroupId.Building, NotificationTransitionType.BuildingShopFormCommandTab);
                                return;
                            }
                        }
                        AppViewModel.Forms.Open(FormType.SendResourcesForm,
                            new SendResourcesFormContext.State { TargetUserId = targetId });
                    });
            }
        }



        /// <summary>
        /// Opens the mail dialog directly, without any interaction check.
        /// </summary>
        public void SendMessageToResident()
        {
            var residentUser = AppModel.ResidentUserContext;

            if (residentUser == null || !residentUser.IsResident)
                return;
            AppViewModel.Forms.Open(FormType.MailDialogForm,
                new MailDialogFormContext.State { DialogUserId = residentUser.Id });
        }

        /// <summary>
        /// Asks for confirmation with the visited player's name and level, then on Yes tries to
        /// send a clan invitation.
        /// </summary>
        public void SendConsulToResident()
        {
            var currentUser = AppModel.ResidentUserContext;

            if (currentUser == null || !currentUser.IsResident)
                return;

            // Ids of 0 or below are skipped entirely.
            if (currentUser.Id > 0)
            {
                UserNote inviteUser = AppModel.UserNotes[currentUser.Id];
                AppViewModel.Dialogs.OpenMessageBox(Localizer.Instance.Localize("forms-formGlobalMap-mapLayer-sectorMapLayer-sectorDescriptionControl-sendInvitationText", string.Format("{0} {1}", inviteUser.UserName,
                    Localizer.Instance.Localize("controls-userProfileControl-userProfileControl_level", inviteUser.Level))), DialogResult.Yes | DialogResult.No, true,
                    result =>
                    {
                        if (result != DialogResult.Yes)
                            return;

                        // The limit checks and the command run inside one edit context, which is
                        // opened only after the user confirms.
                        using (var user = AppModel.EditUser())
                        {
                            var level = user.ConstructionData.NumberOfAllies;
                            // There are three outcomes. At the allies limit with no free slot, the
                            // max-embassies notice is shown. With a free slot, the invite command
                            // runs and a notice follows on success. Otherwise, the notice reports
                            // the limit for the current NumberOfAllies value.
                            if (level == StaticData.Current.MaxClanMembersLimit && !user.Clan.CanAddMember)
                            {
                                AppModel.Notifications.Push("forms-formConsulate_consulateSelectFriendControl_max_embassies",
                                    NotificationGroupId.Alliance, NotificationTransitionType.EmbassyFormAllianceInfoTab);
                            }
                            else if (user.Clan.CanAddMember)
                            {
                                var sendInvite = new ClanInviteCmd(inviteUser.Id);
                                sendInvite.IfOk(cmd => AppModel.Notifications.Push("forms-formConsulate_consulateSelectFriendControl_sended_invite",
                                    NotificationGroupId.Alliance)).Execute();
                            }
                            else
                            {
                                AppModel.Notifications.PushLocalizedNotification(
                                    Localizer.Instance.Localize("forms-formConsulate_embassies_invitesItemRenderer_max_on_lvl", level),
                                    NotificationGroupId.Alliance);
                            }
                        }
                    });
            }
        }
        #endregion


        #region Bottom Buttons Clan  Block

        /// <summary>
        /// Applies the same rank and capacity gate as CanBeInvitedToClan and returns silently if it
        /// fails. A visited player below the minimum level gets a message box instead of an invite.
        /// </summary>
        public void InviteResidenttoClan()
        {
            var inviteUser = AppModel.ResidentUserContext;

            if (inviteUser == null || !inviteUser.IsResident)
                return;

            using (var readOnlyUser = AppModel.ReadUser())
            {
                if (!readOnlyUser.Alliance.HasAlliance
                    || readOnlyUser.Alliance.CurrentMember.RankId > AllianceMemberRankId.Deputy
                    || readOnlyUser.Alliance.Membership.Members.Count(m => m.RankId != AllianceMemberRankId.Trainee)
                    >= readOnlyUser.Alliance.Membership.MembersLimit)
                    return;

                if (readOnlyUser.Alliance.HasAlliance)
                {
                    if ((readOnlyUser.Alliance.CurrentMember.RankId == AllianceMemberRankId.Leader ||
                    readOnlyUser.Alliance.CurrentMember.RankId == AllianceMemberRankId.Deputy) &&
                    inviteUser.Experience.Level < StaticData.Current.AllianceData.MinimumMemberLevel)
                    {
                        AppViewModel.Dialogs.OpenMessageBox(Localizer.Instance.Localize("forms-formConculate_groupCreateAlliance_levelMember02",
                            StaticData.Current.AllianceData.MinimumMemberLevel), DialogResult.Ok);
                        return;
                    }

                }
            }

            // The invite is sent only for a positive id, and success shows an alliance
            // notification.
            if (inviteUser.Id > 0)
            {
                var sendInvite = new AllianceInviteUserCmd(inviteUser.Id);
                sendInvite.IfOk(cmd => AppModel.Notifications.Push("forms-friendsList_invite02", NotificationGroupId.Alliance)).Execute();
            }
        }
        #endregion

        #region [   Helpers   ]


        /// <summary>
        /// Re-reads the resident at call time because it runs from the CheckAction callback, then
        /// passes the target id and order to SendTroopsForm.ForwardSending.
        /// </summary>
        private void OpenTroopsSending(TroopsOrderId orderId)
        {
            var target = AppModel.ResidentUserContext;
            if (target == null || !target.IsResident)
                return;

            SendTroopsForm.ForwardSending(target.Id, orderId);
        }
        #endregion

        /// <summary>
        /// The first load of the sector scene unlocks chat tab handling; loads of other scenes
        /// leave it locked.
        /// </summary>
        private void AppViewModelOnOnSceneFirstTimeLoaded(SceneId sceneId)
        {
            if (sceneId == SceneId.Sector)
            {
                _allowToHandleOnChatIndexSelected = true;
            }
        }

        /// <summary>
        /// The index arrives as an object and is cast to int, so it must be a boxed int within
        /// ChatBriefControl's range.
        /// </summary>
        public void OnChatIndexSelected(object index)
        {
            if (!_allowToHandleOnChatIndexSelected) return;
            // The tab position is mapped to a room through ChatBriefControl, and the selected
            // index is then recomputed from _avaliableChatRooms, which shares the same order.
            AppModel.Chat.ActiveRoomTabIndex = ChatBriefControl[(int)index].Room;
            SelectedChatRoom.Set(_avaliableChatRooms.IndexOf(AppModel.Chat.ActiveRoomTabIndex));
        }

        /// <summary>
        /// Keeps the highlighted tab in step when the active room changes elsewhere; a room that is
        /// not in the list gives IndexOf's -1.
        /// </summary>
        private void OnRoomChanged()
        {
            SelectedChatRoom.Set(_avaliableChatRooms.IndexOf(AppModel.Chat.ActiveRoomTabIndex));
        }

        /// <summary>
        /// On one's own sector, shows where the user's hero is, using HeroStatus.Id cast to
        /// HeroState; while visiting another player, opens the hero info popup instead.
        /// </summary>
        public void OnHeroStateButtonClick()
        {
            var residentUser = AppModel.ResidentUserContext;

            if (residentUser == null || !residentUser.IsResident)
            {
                UsersHelper.ShowOurHeroLocation((HeroState)HeroStatus.Id.Value);
            }
            else
            {
                AppViewModel.Popups.Open(PopupType.HeroInfoOfOtherSectorPopup, null);
            }
        }
    }
}
