/*
 * Defines a fixed order of rating periods and a parallel array of label keys. The string at
 * position i labels the period at position i.
 */
using System;
using Assets.Model.Base.Gameplay.Ratings;

namespace Assets.ViewModel.Base.Forms.Rating
{
    public static class RatingsPeriodExtension
    {
        public static readonly RatingPeriod[] OrderedPeriods =
        {
            RatingPeriod.ThisWeek, RatingPeriod.LastWeek, RatingPeriod.AllTime
        };

        public static readonly string[] OrderedPeriodStrings =
        {
            "forms-formRating_current", "forms-formRating_winners", "forms-formRating_hall_of_fame"
        };

        /// <summary>
        /// Performs a linear search, so ThisWeek maps to 0 and AllTime to 2. Any period that is not
        /// in the list throws InvalidOperationException.
        /// </summary>
        public static int ToDropDownIndex(this RatingPeriod period)
        {
            for (int i = 0; i < OrderedPeriods.Length; i++)
            {
                if (OrderedPeriods[i] == period)
                {
                    return i;
                }
            }

            throw new InvalidOperationException("Wrong order of periods");
        }
    }
}
