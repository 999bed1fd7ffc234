/*
 * Rating.GetAlliances request for a period and a count; the period also goes to the RatingCmd
 * base.
 */
namespace Assets.Model.Base.Gameplay.Ratings
{
	public class GetRatingAlliancesCmd : RatingCmd
    {
        public GetRatingAlliancesCmd(RatingPeriod period, int count)
            : base(period)
        {
            Init("Rating.GetAlliances",
                new Input{RatingPeriod = period, Count = count});
        }
    }
}
