/*
 * Drives an emitter details form for one location. It makes sure the location is cached, then
 * passes its id to the info, units and conversion tab contexts and enables only the tab that
 * TabIndex selects. Every TabIndex change goes through TabIndexOnChange, which writes the chosen
 * tab back into State, disables the previous tab and enables the new one. EnableChildren and
 * DisableChildren apply the form's own enable state to that single tab. Refresh runs again on
 * alliance, location and unit changes, so the tabs receive the id again on each pass.
 */
using System;
using System.Collections.Generic;
using Assets.Model.Base;
using Assets.Model.Base.Common;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Locations;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Units;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Controls.MainScene.Map;
using Assets.ViewModel.Base.Forms.Emitters.EmitterConversion;
using Assets.ViewModel.Base.Forms.Emitters.EmmiterUnits;
using Assets.ViewModel.Base.Popups;

namespace Assets.ViewModel.Base.Forms.Emitters
{
    public class EmitterInfoContext : FormContext<EmitterInfoContext.State>
    {
        /// <summary>
        /// The tab context currently enabled. It stays null until a tab is first selected, which is
        /// how RefreshData tells that no tab has been activated yet.
        /// </summary>
        private IContext _currentTab;

        /// <summary>
        /// Order matches TabIndex values: Info 0, Units 1, Conversion 2, History 3.
        /// TabIndexOnChange casts the index straight to this enum.
        /// </summary>
        public enum Tab
        {
            Info,
            Units,
            Conversion,
            History,
        }

        public readonly EmitterInfoTabContext Info = new EmitterInfoTabContext();
        public readonly EmitterUnitsTabContext Units = new EmitterUnitsTabContext();
        public readonly EmitterConversionTabContext Conversion = new EmitterConversionTabContext();
        public readonly EmitterHistoryTabContext History = new EmitterHistoryTabContext();
        public readonly IntProperty TabIndex = new IntProperty();

        public EmitterInfoContext()
        {
            // void
        }

        protected override void Initialize(UserReadContext user)
        {
            // Back navigation is allowed only when NeedToGoBack is explicitly true; null counts as
            // false.
            CanGoBack.Set(CurrentState.NeedToGoBack != null && CurrentState.NeedToGoBack.Value);
            TabIndex.OnChange += TabIndexOnChange;

            // While the app model is inactive, the context is marked dirty at once.
            if (!AppModel.IsActive)
            {
                MarkAsDirty();
            }
        }

        protected override void Subscribe(UserReadContext user)
        {
            Subscriber.Enable(user.Alliance.OnChanged);
            Subscriber.Enable(user.Locations.LocationsChanged);
            Subscriber.Enable<Unit>(user.Units.OnUnitAdded);
            Subscriber.Enable<Unit>(user.Units.OnUnitRemoved);
        }

        protected override void Refresh(UserReadContext user)
        {
            // Once the app is active, static data is required, because the tab contexts read tower
            // data from it.
            if (AppModel.IsActive && StaticData.Current == null)
            {
                throw new InvalidOperationException("Cannot init EmitterInfoContext without StaticData");
            }

            var location = user.Locations.CachedLocations.Find(x => CurrentState.LocationId == x.Id);
            // A location missing from the cache is fetched first. On success, a fresh user read is
            // opened so RefreshData sees the updated cache. Nothing is refreshed unless the
            // command succeeds.
            if (location == null)
            {
                new GetOwnLocationsCmd(new List<long> { CurrentState.LocationId })
                    .IfOk(c =>
                    {
                        using (var freshUser = AppModel.ReadUser())
                        {
                            RefreshData(freshUser);
                        }
                    })
                    .Execute();
            }
            else
            {
                RefreshData(user);
            }
        }

        private void RefreshData(UserReadContext user)
        {
            var location = user.Locations.CachedLocations.Find(x => CurrentState.LocationId == x.Id);
            var towerData = location.GameData;
            TitleText.Set(towerData.Name);

            Info.Set(CurrentState.LocationId);
            Units.Set(CurrentState.LocationId);
            Conversion.Set(CurrentState.LocationId);
            // A null TabToOpen leaves the tab selection as it is.
            if (CurrentState.TabToOpen != null)
            {
                var pageNum = (int)CurrentState.TabToOpen;
                // A different index is set and fires TabIndexOnChange. If the index already
                // matches, nothing is set, so while no tab is active the handler is called
                // directly. For example, the default Info (0) with TabIndex still at 0 takes this
                // path.
                if (pageNum != TabIndex)
                {
                    TabIndex.Set(pageNum);
                }
                else if (_currentTab == null)
                {
                    TabIndexOnChange();
                }
            }
        }

        private void TabIndexOnChange()
        {
            // An index outside 0..3 reaches the default branch and throws. Storing the tab in
            // State lets later refreshes reopen the same tab.
            var tab = (Tab)TabIndex.Value;
            CurrentState.TabToOpen = tab;

            if (_currentTab != null)
            {
                _currentTab.Disable();
            }

            switch (tab)
            {
                case Tab.Info:
                    _currentTab = Info;
                    break;
                case Tab.Units:
                    _currentTab = Units;
                    break;
                case Tab.Conversion:
                    _currentTab = Conversion;
                    break;
                case Tab.History:
                    // Each time History is chosen, its state is reset to the resources transfer
                    // sub-tab before the location id is passed in.
                    History.Set(new EmitterHistoryTabContext.State { Tab = EmitterHistoryTabContext.Tab.ResourcesTransfering });
                    History.Set(CurrentState.LocationId);
                    _currentTab = History;
                    break;
                default:
                    throw new InvalidOperationException("Tab doesn't exists");
            }

            if (_currentTab != null)
            {
                _currentTab.Enable();
            }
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

        public class State
        {
            public long LocationId;
            /// <summary>
            /// Info by default, so a new form opens the info tab. Null makes RefreshData skip tab
            /// selection.
            /// </summary>
            public Tab? TabToOpen = Tab.Info;
            public bool? NeedToGoBack;

            public State()
            {
                // void
            }
        }
    }
}
