/*
 * Runs the clan form, which switches between seven tab contexts. The integer TabIndex is the
 * switch: its change handler saves the tab into the state, disables the previous tab context and
 * enables the new one, so at most one tab runs at a time. Refresh and UpdateToState keep the
 * requested tab consistent with membership. Users without a clan are sent to Recommendations, and
 * members are moved off Recommendations and CreateClan. Refresh also updates the leader and board
 * flags and, for members with a board, the unread counts of global and help events.
 */
using Assets.Model.Base.Gameplay.Alliances.Data;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Forms.Clans.ClanBoard;
using Assets.ViewModel.Base.Forms.Clans.ClanMembers;
using Assets.ViewModel.Base.Forms.Clans.Creation;
using Assets.ViewModel.Base.Forms.Clans.Emitters;
using Assets.ViewModel.Base.Forms.Clans.MyClan;
using Assets.ViewModel.Base.Forms.Clans.Recommendations;

namespace Assets.ViewModel.Base.Forms.Clans
{
    public class ClanContext : FormContext<ClanContext.State>
    {
        /// <summary>
        /// The one tab context that is enabled, or null; only it is enabled or disabled together
        /// with this form.
        /// </summary>
        private IContext _currentTab;
        public readonly MyClanContext MyClan = new MyClanContext();
        public readonly ClanMembersContext ClanMembers = new ClanMembersContext();
        public readonly ClanEmittersContext ClanEmitters = new ClanEmittersContext();
        public readonly ClanCreationContext ClanCreation = new ClanCreationContext();
        public readonly ClansRecommendationsContext Recommendations = new ClansRecommendationsContext();
        public readonly ClanGlobalEventsContext GlobalEvents = new ClanGlobalEventsContext();
        public readonly ClanHelpEventsContext HelpEvents = new ClanHelpEventsContext();

        public readonly IntProperty GlobalEventsUnreadCount = new IntProperty();
        public readonly IntProperty HelpEventsUnreadCount = new IntProperty();

        public readonly BoolProperty HasClan = new BoolProperty();
        public readonly BoolProperty IsClanLeader = new BoolProperty();
        public readonly BoolProperty IsClanBoardPresent = new BoolProperty();

        /// <summary>
        /// Starts at -1, which matches no Tab value and so no tab context.
        /// </summary>
        public readonly Property<int> TabIndex = new Property<int>(-1);

        protected override void Initialize(Model.Base.Gameplay.UserReadContext user)
        {
            // Corrects TabToOpen for membership before the first Refresh copies it into TabIndex.
            UpdateToState(user);

            TitleText.SetLocalizedValue("forms-formGM_button_showMyAlliance");
            TabIndex.OnChange += TabIndexOnChange;
        }

        protected override void Subscribe(Model.Base.Gameplay.UserReadContext user)
        {
            Subscriber.Enable(user.Alliance.OnChanged);
            Subscriber.Enable(user.Alliance.Wall.MessagesReadChanged);
            Subscriber.Enable(user.Alliance.Wall.MessagesCollectionChanged);
        }

        protected override void OnEnabled()
        {
            base.OnEnabled();

            using (var user = Model.Base.AppModel.ReadUserOrUseCurrent())
            {
                // Each time the form is enabled, the kept state is checked again against current
                // membership, so a tab that no longer fits is replaced before it is shown.
                UpdateToState(user);
            }
        }

        protected override void EnableChildren()
        {
            if (_currentTab != null)
                _currentTab.Enable();
        }

        protected override void DisableChildren()
        {
            if (_currentTab != null)
                _currentTab.Disable();
        }

        protected override void Refresh(Model.Base.Gameplay.UserReadContext user)
        {
            CheckEmptyState();

            // The tab is forced only when membership flips: joining opens MyClan and leaving opens
            // Recommendations. Otherwise the user's chosen tab stays.
            if (HasClan != user.Alliance.HasAlliance)
            {
                CurrentState.TabToOpen = user.Alliance.HasAlliance ? Tab.MyClan : Tab.Recommendations;
                HasClan.Set(user.Alliance.HasAlliance);
            }

            var currentTab = CurrentState.TabToOpen;
            // Setting TabIndex runs TabIndexOnChange, which writes the tab back to the state and
            // swaps the enabled tab context.
            TabIndex.Set((int)currentTab);

            IsClanLeader.Set(HasClan && user.Alliance.IsAllianceLead);
            IsClanBoardPresent.Set(user.Alliance.Wall.HasWall);

            // With no clan or no board, the unread counts keep their last values.
            if (HasClan.Value && IsClanBoardPresent.Value)
            {
                GlobalEventsUnreadCount.Set(user.Alliance.Wall.GetUnreadCount(WallMessageGroupId.GlobalEvents));
                HelpEventsUnreadCount.Set(user.Alliance.Wall.GetPrivateEventsUnreadCount());
            }
        }

        private void UpdateToState(Model.Base.Gameplay.UserReadContext user)
        {
            CheckEmptyState();

            HasClan.Set(user.Alliance.HasAlliance);

            IsClanLeader.Set(HasClan && user.Alliance.IsAllianceLead);
            // A null NeedToGoBack counts as false.
            CanGoBack.Set(CurrentState.NeedToGoBack.HasValue && CurrentState.NeedToGoBack.Value);

            // Example: the state asks for Recommendations but the user has a clan, so MyClan
            // opens.
            if (CurrentState.TabToOpen == Tab.Recommendations || CurrentState.TabToOpen == Tab.CreateClan)
            {
                if (HasClan)
                {
                    CurrentState.TabToOpen = Tab.MyClan;
                }
            }

            // These five tabs need a clan; without one, Recommendations opens instead.
            if (CurrentState.TabToOpen == Tab.MyClan || CurrentState.TabToOpen == Tab.ClanMembers || CurrentState.TabToOpen == Tab.Emitters || CurrentState.TabToOpen == Tab.GlobalEvents || CurrentState.TabToOpen == Tab.HelpEvents)
            {
                if (!HasClan)
                {
                    CurrentState.TabToOpen = Tab.Recommendations;
                }
            }
        }

        private IContext GetTabContext(Tab tab)
        {
            switch (tab)
            {
                case Tab.Recommendations:
                    return Recommendations;
                case Tab.CreateClan:
                    return ClanCreation;
                case Tab.MyClan:
                    return MyClan;
                case Tab.ClanMembers:
                    return ClanMembers;
                case Tab.Emitters:
                    return ClanEmitters;
                case Tab.GlobalEvents:
                    return GlobalEvents;
                case Tab.HelpEvents:
                    return HelpEvents;
            }

            // A value outside the seven tabs, such as the initial -1, gives null, and
            // TabIndexOnChange then leaves no tab enabled.
            return null;
        }

        private void TabIndexOnChange()
        {
            // The integer is cast straight to Tab, so TabIndex values 0 to 6 follow the enum's
            // declaration order.
            CurrentState.TabToOpen = (Tab)TabIndex.Value;

            if (_currentTab != null)
            {
                // The old tab is disabled before the new one is looked up, so even a null result
                // leaves nothing running.
                _currentTab.Disable();
            }

            _currentTab = GetTabContext(CurrentState.TabToOpen);

            if (_currentTab == null)
                return;

            _currentTab.Enable();
        }

        public enum Tab
        {
            Recommendations,
            CreateClan,
            MyClan,
            ClanMembers,
            Emitters,
            GlobalEvents,
            HelpEvents,
            /// <summary>
            /// The aliases share the values of the tabs they name, so the switch in GetTabContext
            /// and the TabIndex mapping handle them with no extra cases.
            /// </summary>
            Members = ClanMembers,
            ClanSearch = Recommendations,
            /// <summary>
            /// The members' requests for resources and other help.
            /// </summary>
            Resources = HelpEvents
        }

        public class State
        {
            /// <summary>
            /// The tab to show; Refresh and UpdateToState may overwrite it to match membership.
            /// </summary>
            public Tab TabToOpen;
            /// <summary>
            /// Null or false hides the back button.
            /// </summary>
            public bool? NeedToGoBack;
        }
    }
}
