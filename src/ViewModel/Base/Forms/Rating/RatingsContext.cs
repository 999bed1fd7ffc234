/*
 * Hosts the rating form and switches between three tab contexts: common, clan and own rating. The
 * view mode stored in the form state and the TabIndex property are kept in step. Refresh pushes
 * the state into TabIndex, and TabIndexOnChange writes the index back, disables the previous tab,
 * loads and enables the new one. Only the tab in _currentTab is enabled or disabled together with
 * the form.
 */
using UnityEngine;
using Assets.Model.Base.Gameplay;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;

namespace Assets.ViewModel.Base.Forms.Rating
{
    public class RatingsContext : FormContext<RatingsContext.State>
    {
        public enum ViewTab
        {
            CommonRating,
            ClanRating,
            MyRating
        }

        public class State
        {
            public ViewTab ViewMode;
        }

        public readonly CommonRatingContext CommonRatingTab = new CommonRatingContext();
        public readonly AlliancesRatingTabContext ClanRatingTab = new AlliancesRatingTabContext();
        public readonly OwnRatingTabContext MyRatingTab = new OwnRatingTabContext();

        public readonly IntProperty TabIndex = new IntProperty();

        /// <summary>
        /// The tab that is currently enabled. The other tab contexts stay disabled until they are
        /// selected.
        /// </summary>
        private IContext _currentTab;
        
       
        protected override void Initialize(UserReadContext user)
        {
            TitleText.Set(Localization.Get("forms-formRating_rating"));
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

        protected override void OnEnabled()
        {
            TabIndex.OnChange += TabIndexOnChange;
        }

        protected override void OnDisabled()
        {
            TabIndex.OnChange -= TabIndexOnChange;
        }

        protected override void Refresh(UserReadContext user)
        {
            CheckEmptyState();


            // When the index already matches the stored view mode, the handler is called directly
            // so that the current tab still reloads on every refresh.
            var currentTabIndex = (int) CurrentState.ViewMode;
            if (currentTabIndex != TabIndex)
            {
                TabIndex.Set(currentTabIndex);
            }
            else
            {
                TabIndexOnChange();
            }

        }

        private void TabIndexOnChange()
        {
            // Writes the index back into the state so the form reopens on the same tab.
            CurrentState.ViewMode = (ViewTab) TabIndex.Value;

            if (_currentTab != null)
            {
                // The old tab is disabled before the switch, so two tabs are never enabled at
                // once.
                _currentTab.Disable();
            }

            switch (CurrentState.ViewMode)
            {
                case ViewTab.CommonRating:
                    _currentTab = CommonRatingTab;
                    CommonRatingTab.Set();
                    CommonRatingTab.LoadRatings();
                    break;
                case ViewTab.ClanRating:
                    _currentTab = ClanRatingTab;
                    ClanRatingTab.LoadRatings(false);
                    break;
                // The own rating tab is only enabled here; this handler starts no loading for it.
                case ViewTab.MyRating:
                    _currentTab = MyRatingTab;
                    break;
            }

            if (_currentTab != null)
            {
                _currentTab.Enable();
            }
        }
    }
}
