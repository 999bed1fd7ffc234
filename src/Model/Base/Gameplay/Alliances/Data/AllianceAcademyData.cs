/*
 * Academy settings, carried in alliance game data and in the settings update request;
 * AcademyWasEverEnabled is nullable.
 */
using Json;

namespace Assets.Model.Base.Gameplay.Alliances.Data
{
	public class AllianceAcademyData
	{
		[JsonAttribute("e")]
		public bool AcademyEnabled;
		[JsonAttribute("w")]
		public bool? AcademyWasEverEnabled;
		[JsonAttribute("u")]
		public int CurrentCapacity;
	}
}
