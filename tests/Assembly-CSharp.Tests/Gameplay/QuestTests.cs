/*
 * Checks two quest model rules. The first is how a completion reports its collected and required
 * counts and whether a progress bar shows. The second is how merging two reward bundles combines
 * them.
 */
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Quests.Completions;
using Assets.Model.Base.Gameplay.Quests.Data;
using Xunit;

namespace Assembly_CSharp.Tests.Gameplay
{
	/// <summary>
	/// The quest forms show a condition's progress and the reward of several quests at once.
	/// </summary>
	public class QuestTests
	{
		/// <summary>
		/// Joins the three out values into one string such as "2/5 bar". A null count adds nothing
		/// to the concatenation, so when both counts are null the result is just "/".
		/// </summary>
		private static string Progress(QuestCompletion completion)
		{
			double? collected, required;
			bool showProgressBar;
			completion.GetAlreadyCollectedAndRequiredCount(out collected, out required, out showProgressBar);
			return collected + "/" + required + (showProgressBar ? " bar" : "");
		}

		[Fact]
		public void ConditionProgressComesFromTheServerCountThenTheBattleTargets()
		{
			// Server counts win when both sources are set, so the result is 2/5 rather than the
			// battle's 1/100.
			Assert.Equal("2/5 bar", Progress(new QuestCompletion
			{
				ByServer = new QuestCompletionByServer { CountCollected = 2, CountRequired = 5 },
				ByBattle = new QuestCompletionByBattle { GotResources = 1, TargetResources = 100 }
			}));
			// With only server data and no collected count set, the count shows as 0 and no bar is
			// asked for.
			Assert.Equal("0/1", Progress(new QuestCompletion { ByServer = new QuestCompletionByServer { CountRequired = 1 } }));
			// Resource targets come before robberies, so 40 of 100 shows even though
			// InitialRobberyCount is 3.
			Assert.Equal("40/100 bar", Progress(new QuestCompletion { ByBattle = new QuestCompletionByBattle { GotResources = 40, TargetResources = 100, InitialRobberyCount = 3 } }));
			Assert.Equal("1/3 bar", Progress(new QuestCompletion { ByBattle = new QuestCompletionByBattle { RobberyCount = 1, InitialRobberyCount = 3 } }));
			// An empty battle completion leaves both counts null and asks for no bar.
			Assert.Equal("/", Progress(new QuestCompletion { ByBattle = new QuestCompletionByBattle() }));
		}

		[Fact]
		public void MergedRewardsAddOnlyWhatIsPositive()
		{
			var first = new QuestBonuses { Experience = 10, Resources = new Resources(0, 100, 0, 0), MoveTroopsBonusToBunker = true };
			var second = new QuestBonuses { Experience = -5, SkillPoints = 2, Resources = new Resources(0, 50, 0, 0), MoveTroopsBonusToBunker = false };

			// The second bundle's experience of -5 is not added, its skill points go from 0 to 2,
			// money becomes 100 + 50 = 150, and the flag ends false although the first bundle had
			// it true.
			var merged = first.Merge(second);

			Assert.Equal(10, merged.Experience);
			Assert.Equal(2, merged.SkillPoints);
			Assert.Equal(150, merged.Resources.Money);
			Assert.False(merged.MoveTroopsBonusToBunker);
			// The bundles merged from are left as they were.
			Assert.Equal(100, first.Resources.Money);
		}
	}
}
