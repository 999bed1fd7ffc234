/*
 * Rating.Get request for a period and a count; the period also goes to the RatingCmd base.
 */
namespace Assets.Model.Base.Gameplay.Ratings
{
	public class GetRatingCmd : RatingCmd
    {
        public GetRatingCmd(RatingPeriod period, int count)
            : base(period)
        {
            Init("Rating.Get",
                new Input{RatingPeriod = period, Count = count});
        }
    }
}
