/*
 * Lets the player pick an alliance for one wonder slot from the all-time alliance territory
 * rating. The rating is paged in blocks of 50, or a name search replaces the list. The caller's
 * State supplies alliances to exclude, the slot Position and an OnAnswer callback, which gets the
 * slot and the chosen alliance id when the choice is confirmed. Paging is driven by
 * LastScrollPosition: while the form is enabled, each change calls LoadAlliancesImpl. The fields
 * _receivedCount, _moveStep, _searchInProgress and _searchString are shared by the paging and
 * search paths and are cleared by the Reset helpers.
 */
using System;
using System.Collections.Generic;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Ratings;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Forms.Clans;

namespace Assets.ViewModel.Base.Forms.Wonder
{
    public class WonderAllianceSelectContext : FormContext<WonderAllianceSelectContext.State>
    {
        public class State
        {
            /// <summary>
            /// Ids of alliances already placed in other slots. Both the rating list and the search
            /// results leave them out.
            /// </summary>
            public System.Collections.Generic.List<long> AllianceInUse;
            /// <summary>
            /// Called with (Position, selected alliance id) when the choose button is pressed with
            /// a selection.
            /// </summary>
            public Action<int, long> OnAnswer;
            public int Position;
        }



        public readonly Collection<WonderAllianceSelectItemContext> Items = new Collection<WonderAllianceSelectItemContext>();
        public readonly WonderTournamentTimerContext WonderTimer = new WonderTournamentTimerContext();

        /// <summary>
        /// Changes to this value load the next page through LoadAlliancesImpl while the form is enabled.
        /// </summary>
        public readonly IntProperty LastScrollPosition = new IntProperty();
        /// <summary>
        /// Set to two less than the old item count after a later page adds items. It is reset to 0
        /// by ResetCommonFlags.
        /// </summary>
        public readonly IntProperty SelectedIndex = new IntProperty();

        public readonly StringProperty SearchText = new StringProperty();
        public readonly BoolProperty ShowOverlay = new BoolProperty();
        public readonly BoolProperty IsNoResultsMessageVisible = new BoolProperty();
        public readonly BoolProperty ApplyButtonIsActive = new BoolProperty();

        /// <summary>
        /// Page size for the rating request and the cap on search results.
        /// </summary>
        private const int ItemsCount = 50;

        /// <summary>
        /// True while search results are displayed. It blocks rating paging and makes FindAlliance
        /// and OnDisabled restore the normal list.
        /// </summary>
        private bool _searchInProgress;
        private string _searchString = string.Empty;
        /// <summary>
        /// 0 for the first rating request after a reset, and 1 for every request after a response
        /// arrives.
        /// </summary>
        private int _moveStep;
        /// <summary>
        /// Counts raw rating rows received, before filtering. The end-of-list test therefore
        /// depends on the server's page sizes and not on how many rows are shown.
        /// </summary>
        private int _receivedCount;
        private long? _selectedAllyId;

        protected sealed override void Initialize(UserReadContext user)
        {
            CanGoBack.Set(true);
        }

        protected override void OnEnabled()
        {
            LastScrollPosition.OnChange += LoadAlliancesImpl;
        }

        protected override void OnDisabled()
        {
            // The handler is removed first, so setting the scroll position to 0 below does not
            // start a load on a disabled form.
            LastScrollPosition.OnChange -= LoadAlliancesImpl;

            // Leaving while search results are shown drops them, so the next refresh starts again
            // from the plain rating.
            if (_searchInProgress)
            {
                LastScrollPosition.Set(0);

                ResetFlags();
                Items.Set(null);
            }
        }

        protected override void Refresh(UserReadContext user)
        {
            WonderTimer.Set(Model.Base.AppModel.LocationNotes.GetWonderNote());

            LoadAlliances();
        }

        public void LoadAlliances()
        {
            // Opening the form clears any search text, the counters and the items before the first
            // page is requested.
            SearchText.Set(string.Empty);

            ResetFlags();
            Items.Set(null);

            LoadAlliancesImpl();
        }

        private void LoadAlliancesImpl()
        {
            // After scrolling, a total that is not a multiple of 50 means the last page came back
            // short, so there is nothing more to load. For example, 73 received gives 73 % 50 = 23
            // and stops, while 100 received continues.
            if (LastScrollPosition.Value > 0 && _receivedCount != 0 && _receivedCount % ItemsCount != 0)
            {
                return;
            }

            // Search results are not paged. Scrolling through them does not request rating pages.
            if (!String.IsNullOrEmpty(SearchText.Value) && _searchInProgress)
            {
                return;
            }

            if (IsNoResultsMessageVisible.Value)
            {
                IsNoResultsMessageVisible.Set(false);
            }

            // The last shown alliance id is passed with the request, or 0 when the list is empty.
            long lastAllianceId = Items.Count > 0 ? Items[Items.Count - 1].AllianceId.Value : 0;
            new GetRatingTopCmd(RatingType.AllianceTerritory, RatingPeriod.AllTime, lastAllianceId, 0, _moveStep, ItemsCount, 1)
                .IfOk(cmd =>
                {
                    GetRatingTopCmd topCmd = (GetRatingTopCmd)cmd;

                    List<RatingItem> dtos = topCmd.Response.Dto.TopItems;
                    int prevItemsCount = Items.Count;

                    if (dtos != null)
                    {
                        _receivedCount += dtos.Count;

                        List<WonderAllianceSelectItemContext> preloads = new List<WonderAllianceSelectItemContext>();
                        for (int i = 0; i < dtos.Count; i++)
                        {
                            //check if is ally in use
                            if (CurrentState.AllianceInUse.Contains(dtos[i].EntityId))
                            {
                                continue;
                            }

                            //select only active ally.
                            if (Model.Base.AppModel.AllianceNotes.Contains(dtos[i].EntityId) && Model.Base.AppModel.AllianceNotes[dtos[i].EntityId].TowersCount > 0)
                            {
                                preloads.Add(new WonderAllianceSelectItemContext(dtos[i].EntityId, dtos[i].Points)
                                {
                                    OnClick = OnAllySelected
                                });
                            }
                        }

                        Items.AddRange(preloads);
                    }

                    _moveStep = 1;

                    // This runs only when a later page adds at least one row. For example, with 50
                    // shown items and new ones appended, SelectedIndex becomes 48.
                    if (prevItemsCount != 0 && Items.Count != prevItemsCount)
                    {
                        SelectedIndex.Set(prevItemsCount - 2);
                    }
                })
                .IfStarting(cmd => ShowOverlay.Set(true))
                .IfFinished(cmd => ShowOverlay.Set(false))
                .IfError(cmd => ShowOverlay.Set(false))
                .Execute();
        }


        private void ExecuteSearchForAlliances()
        {
            if (IsNoResultsMessageVisible.Value)
            {
                IsNoResultsMessageVisible.Set(false);
            }

            // The search asks for up to 50 matches of the saved search string.
            new FindAlliancesRatingCmd(_searchString, ItemsCount)
                .IfOk(cmd =>
                {
                    FindAlliancesRatingCmd topCmd = (FindAlliancesRatingCmd)cmd;
                    // Results are read only from the top stored under key 11. A missing entry is
                    // treated as no results.
                    RatingTop top = topCmd.Response.Dto.Tops.ContainsKey(11) ? topCmd.Response.Dto.Tops[11] : null;
                    if (top == null || top.Items.Count == 0)
                    {
                        IsNoResultsMessageVisible.Set(true);
                        Items.Set(null);
                        // Clearing the search string here lets the same text be searched again.
                        ResetSearchFlags();
                        return;
                    }

                    // The counters and the current selection are cleared before the search results
                    // replace the list.
                    ResetCommonFlags();
                    Items.Set(null);

                    List<RatingItem> dtos = top.Items;
                    _searchInProgress = true;

                    List<WonderAllianceSelectItemContext> preloads = new List<WonderAllianceSelectItemContext>();
                    for (int i = 0; i < dtos.Count; i++)
                    {

                        // Search results also drop alliances with fewer than 1 point.
                        if (CurrentState.AllianceInUse.Contains(dtos[i].EntityId) || dtos[i].Points < 1)
                        {
                            continue;
                        }

                        //select only active ally.
                        if (Model.Base.AppModel.AllianceNotes.Contains(dtos[i].EntityId) && Model.Base.AppModel.AllianceNotes[dtos[i].EntityId].TowersCount > 0)
                        {
                            preloads.Add(new WonderAllianceSelectItemContext(dtos[i].EntityId, dtos[i].Points)
                            {
                                OnClick = OnAllySelected
                            });
                        }

                    }

                    Items.AddRange(preloads);
                })
                .IfStarting(cmd => ShowOverlay.Set(true))
                .IfFinished(cmd => ShowOverlay.Set(false))
                .Execute();
        }

        private void FindAlliance()
        {
            // Empty text while no search is active does nothing. Empty text after a search
            // restores the plain rating list.
            if (String.IsNullOrEmpty(SearchText.Value))
            {
                if (!_searchInProgress)
                {
                    return;
                }

                Items.Set(null);
                ResetFlags();
                //Load alliances
                if (LastScrollPosition.Value != 0)
                {
                    LastScrollPosition.Set(0);
                }
                else
                {
                    LoadAlliancesImpl();
                }

                return;
            }

            // Searching the same text again does not send a new request.
            if (SearchText.Value == _searchString)
            {
                return;
            }

            ResetSearchFlags();

            _searchString = SearchText.Value;
            _searchInProgress = true;

            ExecuteSearchForAlliances();
        }

        private void ResetFlags()
        {
            ResetCommonFlags();
            ResetSearchFlags();
        }

        private void ResetCommonFlags()
        {
            _receivedCount = 0;
            SelectedIndex.Set(0);
            _moveStep = 0;
            _selectedAllyId = null;
            // Clearing the selection also turns the apply button off, so choose cannot be pressed
            // after the list is rebuilt.
            if (ApplyButtonIsActive.Value)
            {
                ApplyButtonIsActive.Set(false);
            }
        }

        private void ResetSearchFlags()
        {
            _searchInProgress = false;
            _searchString = string.Empty;
        }

        public void OnAllianceSearch()
        {
            FindAlliance();
        }

        public void OnAllySelected(long id)
        {
            _selectedAllyId = id;

            if (!ApplyButtonIsActive.Value)
            {
                ApplyButtonIsActive.Set(true);
            }

            // Every item is updated, so only the clicked alliance stays highlighted.
            foreach (WonderAllianceSelectItemContext itemContext in Items)
            {
                itemContext.ItemSelected.Set(id == itemContext.AllianceId.Value);
            }
        }

        public void OnChooseButtonClicked()
        {
            // Nothing is sent and the form stays open until an alliance has been clicked.
            if (!_selectedAllyId.HasValue)
            {
                return;
            }

            if (CurrentState.OnAnswer != null)
            {
                CurrentState.OnAnswer(CurrentState.Position, _selectedAllyId.Value);
            }

            AppViewModel.Forms.OpenPrevious();
        }

    }
}
