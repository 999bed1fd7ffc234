/*
 * Checks that the rating manager keeps one top per period and type, and that later pages update
 * the first top it stored.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Model.Base.Gameplay.Ratings;
using Xunit;

namespace Assembly_CSharp.Tests.Gameplay
{
	/// <summary>
	/// The rating forms page through tops that the rating cache merges.
	/// </summary>
	public class RatingTests
	{
		[Fact]
		public void RatingPagesMergeIntoTheCachedTop()
		{
			var ratings = new RatingManager();
			var page1 = new RatingTop { Items = new List<RatingItem> { new RatingItem { EntityId = 1, Points = 10 }, new RatingItem { EntityId = 2, Points = 5 } } };
			var page2 = new RatingTop { Items = new List<RatingItem> { new RatingItem { EntityId = 2, Points = 7 }, new RatingItem { EntityId = 3, Points = 3 } } };

			ratings.Update(RatingPeriod.ThisWeek, RatingType.AllianceTerritory, page1);
			ratings.Update(RatingPeriod.ThisWeek, RatingType.AllianceTerritory, page2);

			// The cached object is page1 itself, changed in place. Entity 2 takes page2's 7 points
			// over its 5, entity 3 is appended, and a period never updated gives null.
			var top = ratings[RatingPeriod.ThisWeek, RatingType.AllianceTerritory];
			Assert.Same(page1, top);
			Assert.Equal(new[] { "1:10", "2:7", "3:3" }, top.Items.Select(i => i.EntityId + ":" + i.Points));
			Assert.Null(ratings[RatingPeriod.LastWeek, RatingType.AllianceTerritory]);
		}
	}
}
