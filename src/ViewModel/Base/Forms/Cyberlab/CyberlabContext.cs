/*
 * Shows the cyborg lab form, which has one tab with friend, cyborg and mutagen counts plus actions
 * for Facebook invites, the building shop and cyborg creation. CyberlabContext takes its title
 * from the cyborg laboratory building in the user's sector. It swaps the active tab context when
 * TabIndex changes, disabling the old tab before enabling the new one, and enables or disables
 * that tab along with the form. FriendsTabContext refreshes on Facebook login and on cyborg data
 * changes, recomputing its counts and the thumb indicator.
 */
using System;
using Assets.Model.Base;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Common.SceneObjects;
using Assets.Model.Base.Gameplay.Misc;
using Assets.Model.Base.Network.GameServer;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Controls;
using Assets.ViewModel.Base.Forms.BuildingShop;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;

namespace Assets.ViewModel.Base.Forms.Cyberlab
{
    public class CyberlabContext : FormContext<CyberlabContext.State>
    {
        public class State
        {
            public Tab TabToOpen;
            public bool ForceOpened;
        }

        /// <summary>
        /// Upgrade has the same value as InvitedFriends (0), so either key selects the friends tab.
        /// </summary>
        public enum Tab
        {
            InvitedFriends,
            /// <summary>
            /// The building's own tab, opened from the sector.
            /// </summary>
            Upgrade = InvitedFriends
        }

        public readonly FriendsTabContext FriendsTab = new FriendsTabContext();
        public readonly IntProperty TabIndex = new IntProperty();

        private IContext _currentTab;

        public CyberlabContext()
        {
        }

        protected override void Initialize(UserReadContext user)
        {
            var invitationsBd = user.Sector.GetBuildingByType(BuildingTypeId.BuildingIdCyborgLaboratory, 0);
            // The form title is the building type's name.
            TitleText.Set(invitationsBd.Type.Name);
        }

        protected override void OnEnabled()
        {
            // Runs once before subscribing, so the current TabIndex is applied on enable and not
            // only after the next change.
            TabIndexOnChange();
            TabIndex.OnChange += TabIndexOnChange;
        }

        protected override void OnDisabled()
        {
            TabIndex.OnChange -= TabIndexOnChange;
        }

        protected override void EnableChildren()
        {
            // Only the selected tab is enabled; FriendsTab stays inactive until TabIndexOnChange
            // selects it.
            if (_currentTab != null)
                _currentTab.Enable();
        }

        protected override void DisableChildren()
        {
            if (_currentTab != null)
                _currentTab.Disable();
        }

        private void TabIndexOnChange()
        {
            Tab tabKey = (Tab)TabIndex.Value;

            // The old tab is disabled first, so an unknown index throws with no tab enabled.
            if (_currentTab != null)
                _currentTab.Disable();

            switch (tabKey)
            {
                case Tab.InvitedFriends:
                    _currentTab = FriendsTab;
                    break;
                default:
                    throw new InvalidOperationException("Tab doesn't exists");
            }

            if (_currentTab != null)
                _currentTab.Enable();
        }
    }

    public class FriendsTabContext : RefreshableContext
    {
        public readonly FloatProperty FriendsCount = new FloatProperty();
        public readonly LongProperty CyborgsCount = new LongProperty();

        public readonly IntProperty MutagenCount = new IntProperty();
        public readonly IntProperty MutagenBarrelCount = new IntProperty();

        public readonly FloatProperty MaxCyborgsCount = new FloatProperty();

        public readonly FacebookInteractionContext FacebookInteraction;

        public readonly IntProperty ThumbColor = new IntProperty();
        public readonly BoolProperty ThumbDisplay = new BoolProperty();

        public FriendsTabContext()
        {
            FacebookInteraction = new FacebookInteractionContext(new FacebookInteractionContext.Data(
                    true, false,
                    OnFacebookLoginClicked,
                    null,
                    FacebookInteractionContext.LoginButtonState.Invitable));
        }

        protected override void Subscribe(UserReadContext user)
        {
            // Logging in to Facebook or a change in cyborg data triggers a refresh.
            Subscriber.Enable(AppViewModel.Facebook.LoggedInEvent);
            Subscriber.Enable(user.CyborgData.DataChanged);
        }

        protected override void Refresh(UserReadContext user)
        {
            FriendsCount.Set(user.FriendIds.Count);
            CyborgsCount.Set(user.CyborgData.CyborgsCount);
            MutagenCount.Set(user.CyborgData.MutagenCount);
            MaxCyborgsCount.Set(user.CyborgData.CyborgsLimit);

            // 1 when mutagen count does not exceed friend count: 3 mutagen with 5 friends gives 1,
            // 6 with 5 gives 0.
            ThumbColor.Set(MutagenCount.Value <= FriendsCount.Value ? 1 : 0);
            // Visible only when mutagen is nonzero and differs from the cyborg limit: with a limit
            // of 10, a mutagen count of 10 hides it and 4 shows it.
            ThumbDisplay.Set(MutagenCount != 0 && MutagenCount != user.CyborgData.CyborgsLimit);
        }

        public void OnFacebookLoginClicked()
        {
            // Without a Facebook login the button prepares login and a restart; once logged in, it
            // sends invites.
            if (!AppModel.Social.Facebook.IsLoggedIn)
            {
                AppViewModel.Facebook.PrepareToLoginAndRestart();
            }
            else
            {
                AppModel.Social.Facebook.TrySendInvites();
            }
        }

        public void OnTwitterClick()
        {
        }

        public void OnBuildMutagenClick()
        {
            // Opens the building shop on its Improvements tab, scrolled to scene object type 509.
            AppViewModel.Forms.Open(FormType.BuildingShopForm, new BuildingShopContext.State
                                                          {
                                                              TabToOpen = BuildingShopContext.Tabs.Improvements,
                                                              ScrollToSceneObjectTypeId = 509
                                                          });
        }

        public void OnCreateCyborgClick()
        {
            // Does nothing while the app model is not active.
            if (!AppModel.IsActive)
                return;

            new CreateAllCyborgsCmd().Execute();
        }
    }
}
