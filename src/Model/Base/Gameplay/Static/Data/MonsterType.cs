/*
 * Holds a monster type's static values read from JSON: id, level, health, strike energy cost, two
 * time limits in minutes and potential loot.
 */
using System;
using Json;
using Assets.Model.Base.Gameplay.LoyalityProgram.Data;

namespace Assets.Model.Base.Gameplay.Static.Data
{
	public class MonsterType 
	{
		[Json("i")] public Int32 Id;
		[Json("l")] public Int32 Level;

		[Json("h")] public Int32 MaxHealthPoints;
		[Json("c")] public Int32 SingleStrikeEnergyCost;
		[Json("e")] public Int32 TimeToEscapeMinutes;
		[Json("f")] public Int32 TimeToFinalizeMinutes;
		[Json("t")] public UserPrize PotentialLoot;
	}
}
