/*
 * JSON-mapped outcome of a raid on a location: the strength the location has left, resources found
 * and taken, troops, quest and league data, a bonus, optional skill points and items.
 */
using Assets.Model.Base.Gameplay.Common;
using Json;
using System.Collections.Generic;
using Assets.Model.Base.Gameplay.Items.Data;

namespace Assets.Model.Base.Gameplay.Troops
{
	public class RaidResult
	{
		[JsonAttribute("s")]
		public int LocationStrengthLeft;
		[JsonAttribute("e")]
		public Resources ResourcesFound;
		[JsonAttribute("r")]
		public Resources ResourcesTaken;
		[JsonAttribute("f")]
		public Troops Troops;
		[JsonAttribute("q")]
		public int QuestPrototypeId;
		[JsonAttribute("l")]
		public int UserLeague;
		[JsonAttribute("g")]
		public long QuestBonus;
		[JsonAttribute("p")]
		public int? SkillPoints;
		[JsonAttribute(".o")]
		public List<ItemObject> Items;
	}
}
