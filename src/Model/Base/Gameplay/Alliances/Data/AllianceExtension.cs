/*
 * Serialized option with an ID, the members limit it gives, and a Resources price.
 */
using Assets.Model.Base.Gameplay.Common;
using Json;

namespace Assets.Model.Base.Gameplay.Alliances.Data
{
	public class AllianceExtension
	{
		[JsonAttribute("i")]
		public int Id;
		[JsonAttribute("l")]
		public int MembersLimit;
		[JsonAttribute("p")]
		public Resources Price;
	}
}
