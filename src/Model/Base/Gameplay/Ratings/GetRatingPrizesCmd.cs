/*
 * Fetches the prizes for one rating type, sending the type itself as the request body. OnStarting
 * answers from AppModel.Ratings when prizes are cached and returns false when they are not. OnOk
 * stores the server's prizes under the type captured at construction. When the server sends none,
 * it logs an error and leaves the cache unchanged.
 */
using System.Collections.Generic;
using Assets.Model.Base.Common.Logging;
using Assets.Model.Base.Gameplay.LoyalityProgram.Data;
using Assets.Model.Base.Network.GameServer;
using Json;

namespace Assets.Model.Base.Gameplay.Ratings
{
	public class GetRatingPrizesCmd : GameCmd<RatingType, GetRatingPrizesCmd.Output>
	{
		private static readonly ILog Log = LogManager.GetLogger(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType);

		private readonly RatingType _ratingType;

		public GetRatingPrizesCmd(RatingType ratingType)
		{
			_ratingType = ratingType;
			Init("Rating.GetPrizes", ratingType);
		}

		protected override bool OnStarting()
		{
			var prizes = AppModel.Ratings.GetPrizes(_ratingType);
			if (prizes == null)
				return false;
			Response.InitFromCache(new Output
				{
					Prizes = prizes,
					RatingType = _ratingType
				});
			return true;
		}

		protected override void OnOk(Output output)
		{
			if (output.Prizes == null)
			{
				Log.ErrorFormat("Server not returned prizes for rating [RatingType: {0}]", (int) _ratingType);
				return;
			}

			AppModel.Ratings.UpdatePrizes(_ratingType, output.Prizes);
		}

		public class Output
		{
			[JsonAttribute("t")]
			public RatingType RatingType;

			[JsonAttribute("p")]
			public List<UserPrize> Prizes;
		}
	}
}
