/*
 * Shows the current user's standing in all five rating categories for one period. Set stores the
 * user and period, clears the list and sends GetUserRatingsCmd; once that succeeds, the rows are
 * built from the cached AppModel.Ratings entry. _commandExecuting is toggled together with the
 * overlay by Executing. It lets SetRatingsData change the period during a request without building
 * rows early, because the success handler reads _period when it runs.
 */
using System.Collections.Generic;
using Assets.Model.Base;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Gameplay.Ratings;
using Assets.Model.Base.Network.GameServer;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;

namespace Assets.ViewModel.Base.Forms.Rating
{
    public class OwnRatingSimpleContext : SimpleContext
    {
        public readonly Collection<RatingItemContext> OwnRatingItems = new Collection<RatingItemContext>(); 
        public readonly BoolProperty ShowOverlay = new BoolProperty();

        private RatingPeriod _period = RatingPeriod.ThisWeek;

        private long _userId;

        private bool _commandExecuting;

        /// <summary>
        /// Returns this so the call can be chained. The list is cleared before the request, so old
        /// rows do not show while it runs.
        /// </summary>
        public OwnRatingSimpleContext Set(long userId, RatingPeriod period = RatingPeriod.ThisWeek)
        {
            _userId = userId;
            _period = period;

            OwnRatingItems.Set(null);

            new GetUserRatingsCmd(_userId)
                .IfStarting(cmd =>
                {
                    Executing(true);
                })
                .IfOk(cmd =>
                {
                    LoadCurrentPeriodRatings();
                })
                .IfFinished(cmd =>
                {
                    Executing(false);
                })
                .Execute();

            return this;
        } 

        /// <summary>
        /// Rebuilds from cached data without a new request. The same period returns early. While a
        /// request is running, only the period is stored, because the success handler will build
        /// the rows for it.
        /// </summary>
        public void SetRatingsData(RatingPeriod period)
        {
            if (_period == period)
                return;

            _period = period;

            if(_commandExecuting == false)
                LoadCurrentPeriodRatings();
        }

        /// <summary>
        /// Builds one row per category in attack, defense, robbery, raid, occupation order. Each
        /// row gets a localized label, the points, the stored place plus 1 (a stored 2 shows as 3),
        /// icon index 0 to 4 in that order, and a prize for weekly periods with positive points.
        /// With no cached entry the list ends up empty.
        /// </summary>
        private void LoadCurrentPeriodRatings()
        {
            OwnRatingItems.Set(null);

            var ownRatingContexts = new List<RatingItemContext>();
            var userRating = AppModel.Ratings[_userId, _period];

            if (userRating != null)
            {
                var attacRatingsContext = new RatingItemContext();
                attacRatingsContext.Set(Localizer.Instance.Localize("forms-formRating_comboType_attack"));
                attacRatingsContext.SetCorrectPointsValue(null, userRating.AttackerRating.Points);
                attacRatingsContext.SetPlaceMode(userRating.AttackerRating.Place + 1);
                attacRatingsContext.SetRatingIcon(0);
                if (_period != RatingPeriod.AllTime && userRating.AttackerRating.Points > 0)
                {
                    attacRatingsContext.SetPrize(RatingType.UserAttacker, userRating.AttackerRating.Place + 1);
                }
                ownRatingContexts.Add(attacRatingsContext);

                var defRatingsContext = new RatingItemContext();
                defRatingsContext.Set(Localizer.Instance.Localize("forms-formRating_comboType_defense"));
                defRatingsContext.SetCorrectPointsValue(null, userRating.DefenderRating.Points);
                defRatingsContext.SetPlaceMode(userRating.DefenderRating.Place + 1);
                defRatingsContext.SetRatingIcon(1);
                if (_period != RatingPeriod.AllTime && userRating.DefenderRating.Points > 0)
                {
                    defRatingsContext.SetPrize(RatingType.UserDefender, userRating.DefenderRating.Place + 1);
                }
                ownRatingContexts.Add(defRatingsContext);

                var robRatingsContext = new RatingItemContext();
                robRatingsContext.Set(Localizer.Instance.Localize("forms-formRating_comboType_robbery"));
                robRatingsContext.SetCorrectPointsValue(null, userRating.RobberRating.Points);
                robRatingsContext.SetPlaceMode(userRating.RobberRating.Place + 1);
                robRatingsContext.SetRatingIcon(2);
                if (_period != RatingPeriod.AllTime && userRating.RobberRating.Points > 0)
                {
                    robRatingsContext.SetPrize(RatingType.UserRobber, userRating.RobberRating.Place + 1);
                }
                ownRatingContexts.Add(robRatingsContext);

                var raidRatingsContext = new RatingItemContext();
                raidRatingsContext.Set(Localizer.Instance.Localize("forms-formRating_comboType_raid"));
                raidRatingsContext.SetCorrectPointsValue(null, userRating.RaidsRating.Points);
                raidRatingsContext.SetPlaceMode(userRating.RaidsRating.Place + 1);
                raidRatingsContext.SetRatingIcon(3);
                if (_period != RatingPeriod.AllTime && userRating.RaidsRating.Points > 0)
                {
                    raidRatingsContext.SetPrize(RatingType.UserRaids, userRating.RaidsRating.Place + 1);
                }
                ownRatingContexts.Add(raidRatingsContext);

                var occRatingsContext = new RatingItemContext();
                occRatingsContext.Set(Localizer.Instance.Localize("forms-formRating_comboType_occupation"));
                occRatingsContext.SetCorrectPointsValue(null, userRating.OccupantRating.Points);
                occRatingsContext.SetPlaceMode(userRating.OccupantRating.Place + 1);
                occRatingsContext.SetRatingIcon(4);
                if (_period != RatingPeriod.AllTime && userRating.OccupantRating.Points > 0)
                {
                    occRatingsContext.SetPrize(RatingType.UserOccupant, userRating.OccupantRating.Place + 1);
                }
                ownRatingContexts.Add(occRatingsContext);
            }

            // Orders rows by PlaceInt ascending, so a category at place 3 is listed before one at
            // place 10.
            ownRatingContexts.Sort((a, b) => a.PlaceInt.Value.CompareTo(b.PlaceInt.Value));
            OwnRatingItems.Set(ownRatingContexts);
        } 

        /// <summary>
        /// Keeps the running flag and the overlay in step; called with true when the command starts
        /// and false when it finishes.
        /// </summary>
        private void Executing(bool state)
        {
            _commandExecuting = state;
            ShowOverlay.Set(state);
        }
         
    }
}
