/*
 * Drives the trade gate form: it locates the user's trade gate building once, then shows one of
 * four tabs chosen through TabIndex, keeping only the selected tab enabled. CurrentState remembers
 * the open tab and the resource slider range, and the slider handlers write each change back into
 * it, so reopening the resources tab restores the last range. Refresh applies the tab requested in
 * the state and recounts obsolete caravans.
 */
using System;
using Assets.Model.Base.Common.Misc;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Common.SceneObjects;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay.Map;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Forms.BuildingInfo;

namespace Assets.ViewModel.Base.Forms.TradeGateway
{
    public class TradeGatewayContext : FormContext<TradeGatewayContext.State>
    {
        public readonly BuildingInfoTabContext BuildingInfoTab = new BuildingInfoTabContext();
        public readonly ResourcesTabContext ResourcesTab = new ResourcesTabContext();
        public readonly DrawingsTabContext DrawingsTab = new DrawingsTabContext();
        public readonly CaravansTabContext CaravansTab = new CaravansTabContext();
        public readonly IntProperty TabIndex = new IntProperty(0);

        /// <summary>
        /// Holds the trade gate found in Initialize; the info tab asks it for the matching object
        /// each time that tab opens.
        /// </summary>
        private readonly SceneObjectFinder _soFinder = new SceneObjectFinder();

        /// <summary>
        /// The currently enabled tab, null before the first switch; EnableChildren and
        /// DisableChildren act on it alone.
        /// </summary>
        private IContext _currentTab;
        public const int GetOffersCount = 100;

        public class State
        {
            public Tab TabToOpen;
            public int? AlienDrawingId;
            public int? AlienPartNumber;
            public int? MyDrawingId;
            public int? MyPartNumber;

            /// <summary>
            /// Starting slider range for the resources tab, replaced by the slider handlers as soon
            /// as the user moves a slider.
            /// </summary>
            public int ResourcesMinSelection = 500;
            public int ResourcesMaxSelection = 10000;
        }


        protected override void Initialize(UserReadContext user)
        {
            // Takes the trade gate at index 0 in the sector; without one the form cannot work, so
            // Initialize throws.
            var so = user.Sector.GetBuildingByType(BuildingTypeId.BuildingIdTradeGate, 0);

            if (so == null)
            {
                throw new Exception("SceneObject not found");
            }

            _soFinder.SetObject(so);

            //Resources subscribing
            ResourcesTab.LowerSliderValue.OnChange += OnResLowerSliderChanged;
            ResourcesTab.UpperSliderValue.OnChange += OnResUpperSliderChanged;
        }

        protected override void Refresh(UserReadContext user)
        {
            if ((Tab)TabIndex.Value == CurrentState.TabToOpen)
            {
                //Refresh the already opened tab
                TabIndexOnChange();
            }

            // Selecting the requested tab goes through TabIndex, whose OnChange handler is
            // attached only while the form is enabled.
            TabIndex.Set((int)CurrentState.TabToOpen);
            CaravansTab.CalculateObsoleteCount(user);
        }

        protected override void OnEnabled()
        {
            TabIndex.OnChange += TabIndexOnChange;
        }

        protected override void OnDisabled()
        {
            TabIndex.OnChange -= TabIndexOnChange;
        }

        protected override void EnableChildren()
        {
            if (_currentTab != null)
            {
                _currentTab.Enable();
            }
        }

        protected override void DisableChildren()
        {
            if (_currentTab != null)
            {
                _currentTab.Disable();
            }
        }

        /// <summary>
        /// Disables the old tab before configuring the new one so that only the new tab ends up
        /// enabled, then records the choice in CurrentState so a later Refresh reopens it.
        /// </summary>
        private void TabIndexOnChange()
        {
            if (_currentTab != null)
            {
                _currentTab.Disable();
            }

            var selectedTabIndex = (Tab)this.TabIndex.Value;

            switch (selectedTabIndex)
            {
                case Tab.Info:
                    BuildingInfoTab.Set(_soFinder.GetCorrespondingObject());
                    _currentTab = BuildingInfoTab;
                    break;
                case Tab.Resources:
                    ResourcesTab.LowerSliderValue.Set(this.CurrentState.ResourcesMinSelection);
                    ResourcesTab.UpperSliderValue.Set(this.CurrentState.ResourcesMaxSelection);
                    _currentTab = ResourcesTab;
                    break;
                case Tab.Technologies:
                    DrawingsTab.Set(CurrentState);
                    _currentTab = DrawingsTab;
                    break;
                // The caravans tab needs no setup here; Refresh fills in its obsolete count.
                case Tab.Caravans:
                    _currentTab = CaravansTab;
                    break;
                default:
                    // Only values outside the enum's four distinct values get here; Delivery
                    // shares the Resources value and lands in that case.
                    throw new InvalidOperationException("Tab doesn't exist");
            }

            CurrentState.TabToOpen = selectedTabIndex;

            if (_currentTab != null)
            {
                _currentTab.Enable();
            }
        }

        private void OnResLowerSliderChanged()
        {
            this.CurrentState.ResourcesMinSelection = this.ResourcesTab.LowerSliderValue.Value;
        }

        private void OnResUpperSliderChanged()
        {
            this.CurrentState.ResourcesMaxSelection = this.ResourcesTab.UpperSliderValue.Value;
        }

        /// <summary>
        /// Delivery is an alias of Resources, so the two cannot both appear as case labels in one
        /// switch.
        /// </summary>
        public enum Tab
        {
            Info,
            Resources,
            Technologies,
            Caravans,
            /// <summary>
            /// Sending resources to other players.
            /// </summary>
            Delivery = Resources,
        }
    }
}
