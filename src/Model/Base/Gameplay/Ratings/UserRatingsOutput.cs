/*
 * Turns the server's per-user rating reply into one model for each period. UserRatingsOutput holds
 * five rating categories, and each category's UserRating carries points and place for last week,
 * this week and all time. UserRatings.FromOutput takes the window that matches the period and
 * copies it into five Points/Place pairs. RatingManager calls FromOutput once for each period and
 * caches the results.
 */
using Assets.Model.Base.Common;
using System;
namespace Assets.Model.Base.Gameplay.Ratings
{
	public class UserRatingsOutput
	{
		[Json.JsonAttribute("a")]
		public UserRating AttackerRating;

		[Json.JsonAttribute("d")]
		public UserRating DefenderRating;

		[Json.JsonAttribute("r")]
		public UserRating RobberRating;

		[Json.JsonAttribute("b")]
		public UserRating RaidsRating;

		[Json.JsonAttribute("o")]
		public UserRating OccupantRating;
	}

	/// <summary>
	/// Each field pair is one time window. The JSON keys do not follow the window names.
	/// </summary>
	public class UserRating
	{
		[Json.JsonAttribute("o")]
		public long LastWeekPoints;

		[Json.JsonAttribute("a")]
		public int LastWeekPlace;

		[Json.JsonAttribute("n")]
		public long AllTimePoints;

		[Json.JsonAttribute("e")]
		public int AllTimePlace;

		[Json.JsonAttribute("p")]
		public long ThisWeekPoints;

		[Json.JsonAttribute("l")]
		public int ThisWeekPlace;
	}
	public class UserRatingEntity
	{
		public UserRatingEntity()
		{
		}
		public long Points { get; set; }
		public int Place { get; set; }
	}

	/// <summary>
	/// A snapshot of one user's five category ratings for a single period. It is built only through
	/// FromOutput, and LastUpdateTime is stamped with server time at construction.
	/// </summary>
	public class UserRatings
	{
		/// <summary>
		/// The five entities must exist before the factory methods run. Their nested initializers
		/// set Place and Points on these instances instead of replacing them.
		/// </summary>
		private UserRatings()
		{
			AttackerRating = new UserRatingEntity();
			DefenderRating = new UserRatingEntity();
			RobberRating = new UserRatingEntity();
			RaidsRating = new UserRatingEntity();
			OccupantRating = new UserRatingEntity();
			LastUpdateTime = AppModel.ServerTime.UtcNow;
		}
		public UserRatingEntity AttackerRating { get; private set; }

		public UserRatingEntity DefenderRating { get; private set; }

		public UserRatingEntity RobberRating { get; private set; }

		public UserRatingEntity RaidsRating { get; private set; }

		public UserRatingEntity OccupantRating { get; private set; }

		public DateTime? LastUpdateTime { get; private set; }

		/// <summary>
		/// Anything other than the three listed periods throws ArgumentException.
		/// </summary>
		public static UserRatings FromOutput(RatingPeriod period, UserRatingsOutput commandResult)
		{
			switch (period)
			{
				case RatingPeriod.LastWeek:
					return FromOutputLastTime(commandResult);
				case RatingPeriod.ThisWeek:
					return FromOutputThisTime(commandResult);
				case RatingPeriod.AllTime:
					return FromOutputAllTime(commandResult);
				default:
					throw new ArgumentException("unknown rating period", "period");
			}
		}

		private static UserRatings FromOutputAllTime(UserRatingsOutput result)
		{
			// All five categories in result must be non-null, or reading their fields throws
			// NullReferenceException.
			return new UserRatings
			{
				AttackerRating = { Place = result.AttackerRating.AllTimePlace, Points = result.AttackerRating.AllTimePoints },
				DefenderRating = { Place = result.DefenderRating.AllTimePlace, Points = result.DefenderRating.AllTimePoints },
				RobberRating = { Place = result.RobberRating.AllTimePlace, Points = result.RobberRating.AllTimePoints },
				RaidsRating = { Place = result.RaidsRating.AllTimePlace, Points = result.RaidsRating.AllTimePoints },
				OccupantRating = { Place = result.OccupantRating.AllTimePlace, Points = result.OccupantRating.AllTimePoints }
			};
		}

		private static UserRatings FromOutputThisTime(UserRatingsOutput result)
		{
			return new UserRatings
			{
				AttackerRating = { Place = result.AttackerRating.ThisWeekPlace, Points = result.AttackerRating.ThisWeekPoints },
				DefenderRating = { Place = result.DefenderRating.ThisWeekPlace, Points = result.DefenderRating.ThisWeekPoints },
				RobberRating = { Place = result.RobberRating.ThisWeekPlace, Points = result.RobberRating.ThisWeekPoints },
				RaidsRating = { Place = result.RaidsRating.ThisWeekPlace, Points = result.RaidsRating.ThisWeekPoints },
				OccupantRating = { Place = result.OccupantRating.ThisWeekPlace, Points = result.OccupantRating.ThisWeekPoints }
			};
		}

		private static UserRatings FromOutputLastTime(UserRatingsOutput result)
		{
			return new UserRatings
			{
				AttackerRating = { Place = result.AttackerRating.LastWeekPlace, Points = result.AttackerRating.LastWeekPoints },
				DefenderRating = { Place = result.DefenderRating.LastWeekPlace, Points = result.DefenderRating.LastWeekPoints },
				RobberRating = { Place = result.RobberRating.LastWeekPlace, Points = result.RobberRating.LastWeekPoints },
				RaidsRating = { Place = result.RaidsRating.LastWeekPlace, Points = result.RaidsRating.LastWeekPoints },
				OccupantRating = { Place = result.OccupantRating.LastWeekPlace, Points = result.OccupantRating.LastWeekPoints }
			};
		}
	}

}
