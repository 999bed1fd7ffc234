/*
 * Diplomatic relations of an alliance, as a list of entries that each name the other alliance, a
 * status type and a free-text description.
 */
using System.Collections.Generic;
using Json;

namespace Assets.Model.Base.Gameplay.Alliances.Data
{
	public class DiplomaticStatus
	{
		[JsonAttribute("i")]
		public long AllianceId;
		[JsonAttribute("s")]
		public DiplomaticStatusTypeId TypeId;
		[JsonAttribute("d")]
		public string Description;
	}

	public class AllianceDiplomacyData
	{
		[JsonAttribute("s")]
		public List<DiplomaticStatus> DiplomaticStatuses;
	}
}
