/*
 * Drives a leaderboard screen with two views: a paged top list fetched from the server with
 * GetRatingTopCmd, and a single row for the current user built from AppModel.Ratings after
 * GetUserRatingsCmd succeeds. The selected rating type and period live in _ratingType and _period.
 * Dropdown picks map to them through the index properties, and SwitchRating then clears both
 * lists, resets the paging state and reloads whichever view is shown. Paging of the top list is
 * driven by LastScrollPosition: when the view reports that the last row is reached, LoadRatings
 * requests the next 50 rows after _lastIdValue. Set must run before the own view can load, because
 * it supplies the user id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Model.Base;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Ratings;
using Assets.Model.Base.Network.GameServer;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Controls.DropDown;

namespace Assets.ViewModel.Base.Forms.Rating
{
    public class CommonRatingContext : SimpleContext
    {
        private RatingPeriod _period = RatingPeriod.ThisWeek;
        private RatingType _ratingType = RatingType.UserAttacker;

        /// <summary>
        /// Maps the rating type to its dropdown position, in the same order as the keys listed in
        /// Set. A type outside the five falls back to 0, and setting a value outside 0 to 4 leaves
        /// the type unchanged.
        /// </summary>
        private int RatingTypeIndex
        {
            get
            {
                switch (_ratingType)
                {
                    case RatingType.UserAttacker:
                        return 0;
                    case RatingType.UserDefender:
                        return 1;
                    case RatingType.UserRobber:
                        return 2;
                    case RatingType.UserRaids:
                        return 3;
                    case RatingType.UserOccupant:
                        return 4;
                    default:
                        return 0;
                }
            }
            set
            {
                switch (value)
                {
                    case 0:
                        _ratingType = RatingType.UserAttacker;
                        break;
                    case 1:
                        _ratingType = RatingType.UserDefender;
                        break;
                    case 2:
                        _ratingType = RatingType.UserRobber;
                        break;
                    case 3:
                        _ratingType = RatingType.UserRaids;
                        break;
                    case 4:
                        _ratingType = RatingType.UserOccupant;
                        break;
                }
            }
        }

        /// <summary>
        /// Maps the period to its dropdown position. An unknown period reads as -1, and setting a
        /// value outside 0 to 2 leaves the period unchanged.
        /// </summary>
        private int PeriodIndex
        {
            get
            {
                switch (_period)
                {
                    case RatingPeriod.ThisWeek:
                        return 0;
                    case RatingPeriod.LastWeek:
                        return 1;
                    case RatingPeriod.AllTime:
                        return 2;
                    default:
                        return -1;
                }
            }
            set
            {
                switch (value)
                {
                    case 0:
                        _period = RatingPeriod.ThisWeek;
                        break;
                    case 1:
                        _period = RatingPeriod.LastWeek;
                        break;
                    case 2:
                        _period = RatingPeriod.AllTime;
                        break;
                }
            }
        }

        /// <summary>
        /// Page size requested from the server on each top-list load.
        /// </summary>
        private const int RatingsCount = 50;

        /// <summary>
        /// 0 for the first request after ResetFlags and 1 once any page has loaded; passed to
        /// GetRatingTopCmd alongside the cursor.
        /// </summary>
        private int _moveStep;

        /// <summary>
        /// Entity id of the last row added, used as the paging cursor for the next request; 0 after
        /// a reset.
        /// </summary>
        private long _lastIdValue;

        /// <summary>
        /// Top-list count after the previous load, used to keep the selection in place when a page
        /// is appended.
        /// </summary>
        private int _oldCollectionCount;

        public readonly DropDownMenuContext RatingTypeDropDownItems = new DropDownMenuContext();

        public readonly RatingsDropDownPeriodContext RatingPeriodDropDownItems = new RatingsDropDownPeriodContext();

        public readonly Collection<RatingItemContext> RatingItemsTop = new Collection<RatingItemContext>();

        public readonly Collection<RatingItemContext> RatingItemsOwn = new Collection<RatingItemContext>();


        public readonly IntProperty LastScrollPosition = new IntProperty();
        public readonly IntProperty SelectedIndex = new IntProperty();
        public readonly BoolProperty NoRatingsMessage = new BoolProperty();
        public readonly BoolProperty ShowOverlay = new BoolProperty();
        public readonly BoolProperty OwnRatingShow = new BoolProperty();
        public readonly StringProperty ShowButtonText = new StringProperty();

        /// <summary>
        /// Stays -1 until Set reads the user, which keeps LoadMyRatings from running before then.
        /// </summary>
        private long _userId = -1;
        /// <summary>
        /// Next rank to assign in the top list. It continues across pages, so a second page of 50
        /// starts at 51.
        /// </summary>
        private int _place = 1;

        /// <summary>
        /// Fills both dropdowns from the current state and reads the user id. The type keys must
        /// stay in RatingTypeIndex order, because the chosen dropdown index is converted back
        /// through that property. The user object from AppModel.ReadUser is disposed by the using
        /// block right after the id is copied.
        /// </summary>
        public void Set()
        {
            RatingTypeDropDownItems.Set(new List<string>
                {
					"forms-formRating_comboType_attack",
					"forms-formRating_comboType_defense",
					"forms-formRating_comboType_robbery",
					"forms-formRating_comboType_raid",
					"forms-formRating_comboType_occupation"
                }.Select(filter => new DropDownItemContext.DropdownItemState { SpriteName = string.Empty, Text = filter })
                    .ToList(), RatingTypeIndex);

            RatingPeriodDropDownItems.Set(_period);
            ShowButtonText.Set(Localizer.Instance.Localize(OwnRatingShow
                ? "forms-formRating_tabButton_ratings"
                : "forms-formRating_show_me"));
            using (var userContext = AppModel.ReadUser())
            {
                _userId = userContext.Id;
            }
        }

        /// <summary>
        /// Handlers subscribed here are removed in OnDisabled, so dropdown picks and scroll changes
        /// reach this context only while it is enabled.
        /// </summary>
        protected override void OnEnabled()
        {
            RatingTypeDropDownItems.OnItemSelected += OnRatingTypeClick;
            RatingPeriodDropDownItems.OnItemSelected += OnRatingPeriodClick;
            LastScrollPosition.OnChange += LoadRatings;
        }

        protected override void OnDisabled()
        {
            RatingTypeDropDownItems.OnItemSelected -= OnRatingTypeClick;
            RatingPeriodDropDownItems.OnItemSelected -= OnRatingPeriodClick;
            LastScrollPosition.OnChange -= LoadRatings;
        }

        /// <summary>
        /// Loads the next page only when the top view is shown and the view has scrolled to the
        /// last row. With 50 rows, position 48 returns early and position 49 loads. With an empty
        /// list the bound is -1, so position 0 loads the first page.
        /// </summary>
        public void LoadRatings()
        {
            if (OwnRatingShow || LastScrollPosition.Value < RatingItemsTop.Count - 1)
                return;
            
            var cmd = new GetRatingTopCmd(_ratingType, _period, _lastIdValue,
                0, _moveStep, RatingsCount, null);

            // The projection runs as AddRange enumerates it and updates _lastIdValue and _place
            // for each row. Rows are first sorted by points in descending order, so the cursor
            // ends on the lowest-scoring row of the page and ranks follow that order.
            cmd.IfOk(ratingsCmd =>
                     {
                         var ratingsTopCmd = ratingsCmd as GetRatingTopCmd;

                         if (ratingsTopCmd != null && ratingsTopCmd.Response.Dto.TopItems != null)
                         {
                             RatingItemsTop.AddRange(ratingsTopCmd.Response.Dto.TopItems
                                 .OrderByDescending(r => r.Points)
                                 .Select(i =>
                                         {
                                             _lastIdValue = i.EntityId;
                                             var context = new RatingItemContext();
                                             context.Set(i, _place, _ratingType);
                                             if (_userId == i.EntityId)
                                                 context.SetCurrentUser(true);

                                             // Prizes appear only for the weekly periods and only
                                             // on rows with positive points.
                                             if (_period != RatingPeriod.AllTime && i.Points > 0)
                                                 context.SetPrize(_ratingType, _place);

                                             _place ++;
                                             return context;
                                         }));
                         }

                         // Later requests for this rating are sent with step 1 until ResetFlags
                         // sets it back to 0.
                         _moveStep = 1;

                         NoRatingsMessage.Set(RatingItemsTop.Count == 0);

                         // After a page is appended, keeps the selection near the old end of the
                         // list: growing from 50 to 100 rows selects index 48. This is skipped on
                         // the first page and when nothing was added.
                         if (_oldCollectionCount != 0 && RatingItemsTop.Count != _oldCollectionCount)
                         {
                             SelectedIndex.Set(_oldCollectionCount - 2);
                         }

                         _oldCollectionCount = RatingItemsTop.Count;

                         ShowOverlay.Set(false);
                     })
                .IfStarting(s =>
                            {
                                ShowOverlay.Set(true);
                            })
                .IfError(e =>
                         {
                             ShowOverlay.Set(false);
                         })
                .Execute();
        }

        /// <summary>
        /// Builds the own row at most once per rating selection. It returns when the user id is
        /// unknown or the own list is already filled, and SwitchRating clears that list so a new
        /// type or period loads again.
        /// </summary>
        public void LoadMyRatings()
        {
            NoRatingsMessage.Set(false);

            if (_userId == -1 || RatingItemsOwn.Count != 0)
                return;

            var cmd = new GetUserRatingsCmd(_userId);
            cmd.IfStarting(
                cmd1 =>
                {
                    ShowOverlay.Set(true);
                })
                .IfOk(cmd1=>
                      {
                          LoadCurrentUserRatings();
                      })
                .IfFinished(
                cmd1 =>
                {
                    ShowOverlay.Set(false);
                })
                .Execute();
        }

        public void OnRatingTypeClick()
        {
            // Reselecting the current type returns here, so the lists are not cleared and fetched
            // again.
            if (RatingTypeIndex == RatingTypeDropDownItems.Index)
                return;

            RatingTypeIndex = RatingTypeDropDownItems.Index;
            SwitchRating();
        }

        public void OnRatingPeriodClick()
        {
            // Same early return as for the type, here for reselecting the current period.
            if (PeriodIndex == RatingPeriodDropDownItems.Index)
                return;

            PeriodIndex = RatingPeriodDropDownItems.Index;
            SwitchRating();
        }

        /// <summary>
        /// Toggles between the own row and the top list.
        /// </summary>
        public void ShowMeOrTop()
        {
            SetupRatingType(!OwnRatingShow);
        }

        /// <summary>
        /// Switching back to the top list needs LoadRatings to run from scroll position 0. If the
        /// position is already 0, LoadRatings is called directly; otherwise resetting the position
        /// leaves the call to the OnChange subscription made in OnEnabled.
        /// </summary>
        private void SetupRatingType(bool showOwn)
        {
            OwnRatingShow.Set(showOwn);
            if (showOwn)
            {
                ShowButtonText.Set(Localizer.Instance.Localize("forms-formRating_tabButton_ratings"));
                LoadMyRatings();         
            }
            else
            {
                ShowButtonText.Set(Localizer.Instance.Localize("forms-formRating_show_me"));
                if (LastScrollPosition.Value == 0)
                {
                    LoadRatings();
                }
                else
                {
                    LastScrollPosition.Set(0);
                }
            }
        }

        /// <summary>
        /// Builds the single own row for the selected type and period from the cached
        /// AppModel.Ratings entry; when there is no entry, the own list is set empty. The stored
        /// place has 1 added for display and for the prize, so a stored 4 shows as 5. A type
        /// outside the five cases leaves 0 points and place 0, which shows as 1 with no prize.
        /// </summary>
        private void LoadCurrentUserRatings()
        {
            var ownRatingContexts = new List<RatingItemContext>();
            var userRatings = AppModel.Ratings[_userId, _period];

            if( userRatings != null)
            {
                var attacRatingsContext = new RatingItemContext();
                // The label stays empty; the row is linked to the user through UserNote.
                attacRatingsContext.Set(string.Empty);
                attacRatingsContext.UserNote.Set(_userId);

                long currentPoints = 0;
                var place = 0;

                switch (_ratingType)
                {
                    case RatingType.UserAttacker:
                        currentPoints = userRatings.AttackerRating.Points;
                        place = userRatings.AttackerRating.Place;
                        break;
                    case RatingType.UserDefender:
                        currentPoints = userRatings.DefenderRating.Points;
                        place = userRatings.DefenderRating.Place;
                        break;
                    case RatingType.UserRobber:
                        currentPoints = userRatings.RobberRating.Points;
                        place = userRatings.RobberRating.Place;
                        break;
                    case RatingType.UserRaids:
                        currentPoints = userRatings.RaidsRating.Points;
                        place = userRatings.RaidsRating.Place;
                        break;
                    case RatingType.UserOccupant:
                        currentPoints = userRatings.OccupantRating.Points;
                        place = userRatings.OccupantRating.Place;
                        break;
                }
                if (_period != RatingPeriod.AllTime && currentPoints > 0)
                {
                   attacRatingsContext.SetPrize(_ratingType, place + 1);
                }

                attacRatingsContext.SetPlaceMode(place + 1);

                attacRatingsContext.SetCorrectPointsValue(null, currentPoints);
                attacRatingsContext.SetCurrentUser(true);
                ownRatingContexts.Add(attacRatingsContext);
            }
            RatingItemsOwn.Set(ownRatingContexts);
        }

        /// <summary>
        /// Resets paging so the next LoadRatings starts a fresh first page: ranks restart at 1, and
        /// the cursor and step at 0.
        /// </summary>
        private void ResetFlags()
        {
            _oldCollectionCount = 0;

            SelectedIndex.Set(0);
            _place = 1;
            _lastIdValue = 0;
            _moveStep = 0;
        }

        private void ClearRatings()
        {
            RatingItemsTop.Clear();
            RatingItemsOwn.Clear();
        }

        /// <summary>
        /// Runs after the type or period changes. Both lists are cleared and paging is reset before
        /// reloading. Without this, new rows would append to the old ones with continuing ranks,
        /// and LoadMyRatings' count check would keep the stale own row.
        /// </summary>
        private void SwitchRating()
        {
            ClearRatings();
            ResetFlags();

            if (OwnRatingShow)
            {
                SetupRatingType(true);
            }
            else
            {
                if (LastScrollPosition.Value != 0)
                {
                    LastScrollPosition.Set(0);
                }
                else
                {
                    LoadRatings();
                }
            }
        }
    }
}
