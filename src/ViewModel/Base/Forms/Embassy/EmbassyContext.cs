using System;
using Assets.Model.Base;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Common.Misc;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Common.SceneObjects;
using Assets.ViewModel.Base.Forms.BuildingInfo;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;

namespace Assets.ViewModel.Base.Forms.Embassy
{
    /// <summary>
    /// Form context for the embassy screen; exactly one tab context is enabled at a time and the
    /// chosen tab is written back into the form state.
    /// </summary>
    public class EmbassyContext : FormContext<EmbassyContext.State>
    {
        private IContext _currentTab;
        public readonly IntProperty TabIndex = new IntProperty(-1);
        public readonly BoolProperty ShowSettings = new BoolProperty();
        public readonly BuildingInfoTabContext BuildingInfo = new BuildingInfoTabContext();
        public readonly EmbassiesTabContext EmbassyInfoTab = new EmbassiesTabContext();
        private readonly SceneObjectFinder _soFinder = new SceneObjectFinder();
        
        /// <summary>
        /// The consulate building must exist in the sector; without it the form cannot build its
        /// title or the building-info tab, so it throws.
        /// </summary>
        protected override void Initialize(UserReadContext user)
        {
            CheckEmptyState();

            var so = user.Sector.GetBuildingByType(BuildingType.Consulate);
            if(so == null)
                throw new Exception("SceneObject not found");
            _soFinder.SetObject(so);

            // Back navigation is offered only when the caller's state asked for it.
            CanGoBack.Set(CurrentState != null && CurrentState.NeedToGoBack);
            TitleText.Set(_soFinder.GetCorrespondingObject(user).Type.Name);
        }

        protected override void OnEnabled()
        {
            TabIndex.OnChange += OnChange;
        }

        protected override void OnDisabled()
        {
            TabIndex.OnChange -= OnChange;
        }

        /// <summary>
        /// TabIndex.Set only fires OnChange when the value differs, so when the stored tab already
        /// matches, the tab is rebuilt directly to pick up fresh data.
        /// </summary>
        protected override void Refresh(UserReadContext user)
        {
            CheckEmptyState();
            if ((int) CurrentState.TabToOpen != TabIndex)
                TabIndex.Set((int) CurrentState.TabToOpen);
            else
            {
                ChangeTabIndex();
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

        /// <summary>
        /// Tab changes made while the app model is inactive are ignored; the next Refresh rebuilds
        /// the tab.
        /// </summary>
        private void OnChange()
        {
            if (!AppModel.IsActive)
                return;
            ChangeTabIndex();
        }

        /// <summary>
        /// Disables the previous tab before switching so two tab contexts are never live together.
        /// Any value outside the Tab enum throws, including the initial -1.
        /// </summary>
        private void ChangeTabIndex()
        {
            if (_currentTab != null)
                _currentTab.Disable();

            var tabIndex = (Tab)TabIndex.Value;
            // Persisting the tab lets the form reopen on the same tab.
            CurrentState.TabToOpen = (Tab)TabIndex.Value;
            switch (tabIndex)
            {
                case Tab.BuildingInfo:
                    // The building-info tab is re-fed with the consulate object on every switch so
                    // it shows current data.
                    BuildingInfo.Set(_soFinder.GetCorrespondingObject());
                    _currentTab = BuildingInfo;
                    break;
                case Tab.AllianceInfo:
                    _currentTab = EmbassyInfoTab;
                    break;
                default:
                    throw new InvalidOperationException("Tab doesn't exists");
            }

            _currentTab.Enable();
        }

        public enum Tab
        {
            BuildingInfo,
            AllianceInfo,
        }

        public class State
        {
            public Tab TabToOpen = Tab.BuildingInfo;
            public bool NeedToGoBack = false;
        }
    }
}
