/*
 * Checks that AcSearch finds every overlapping keyword in "ushers" with its start index, and that
 * ContainsAny is false when no keyword occurs; matches are sorted before comparing.
 */
using System.Linq;
using Assets.Model.Base.Common.ProfanityFilter;
using Xunit;

namespace Assembly_CSharp.Tests.Model
{
	public class ProfanityFilterTests
	{
		[Fact]
		public void SearchFindsEveryKeywordWithItsStart()
		{
			var search = new AcSearch(new[] { "he", "she", "hers" });

			var found = search.FindAll("ushers").Select(r => r.Keyword + "@" + r.Index).ToList();

			Assert.Equal(new[] { "he@2", "hers@2", "she@1" }, found.OrderBy(x => x));
			Assert.False(search.ContainsAny("hxs"));
		}
	}
}
