/*
 * Checks the TroopsTypeId extension methods that convert a unit between its regular, gold and
 * mutant variants and sort ids into families and levels.
 */
using Assets.Model.Base.Gameplay.Troops;
using Xunit;

namespace Assembly_CSharp.Tests.Gameplay
{
	public class TroopsTypeIdExtensionsTests
	{
		[Fact]
		public void VariantsMapBackAndForth()
		{
			Assert.Equal(TroopsTypeId.InfantryUnit1Gold, TroopsTypeId.InfantryUnit1.ToGold());
			// A variant converts straight into another variant, here gold to mutant, without
			// passing through the regular id.
			Assert.Equal(TroopsTypeId.AirUnit4Mutant, TroopsTypeId.AirUnit4Gold.ToMutant());
			Assert.Equal(TroopsTypeId.DefensiveInfantryUnit2, TroopsTypeId.DefensiveInfantryUnit2Gold.ToRegular());
			Assert.Equal(TroopsTypeId.IncubatorUnit2Mutant, TroopsTypeId.IncubatorUnit2.ToMutant());
			// ToRegular on an id that is already regular returns it unchanged.
			Assert.Equal(TroopsTypeId.RedUnit1, TroopsTypeId.RedUnit1.ToRegular());
			Assert.True(TroopsTypeId.SpecialForcesInfantryUnit3Gold.IsGold());
			Assert.False(TroopsTypeId.SpecialForcesInfantryUnit3.IsGold());
			Assert.True(TroopsTypeId.IncubatorUnit1Mutant.IsMutant());
		}

		[Fact]
		public void FamiliesAndLevels()
		{
			Assert.True(TroopsTypeId.StrategyUnit9.IsStrategyUnit());
			Assert.False(TroopsTypeId.IncubatorUnit2Mutant.IsStrategyUnit());
			// UpgradeableUnit13 reports level 3, while a unit outside that family reports 0.
			Assert.Equal(3, TroopsTypeId.UpgradeableUnit13.GetUpgradableUnitLevel());
			Assert.Equal(0, TroopsTypeId.InfantryUnit1.GetUpgradableUnitLevel());
			Assert.True(TroopsTypeId.SpecialForcesInfantryUnit1Mutant.HasBundleImage());
			Assert.True(TroopsTypeId.DefensiveInfantryUnit4Gold.IsImperial());
			Assert.False(TroopsTypeId.InfantryUnit1.HasBundleImage());
		}
	}
}
