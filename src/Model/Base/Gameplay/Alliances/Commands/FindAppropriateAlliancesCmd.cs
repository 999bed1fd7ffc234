/*
 * Searches for alliances that suit a user level and an optional language, one page at a time, and
 * caches the alliance notes returned with the results.
 */
using System.Collections.Generic;
using Assets.Model.Base.Common.Settings;
using Assets.Model.Base.Gameplay.Alliances.Data;
using Assets.Model.Base.Gameplay.Alliances.Notes;
using Assets.Model.Base.Network.GameServer;
using Json;

namespace Assets.Model.Base.Gameplay.Alliances.Commands
{
	public class FindAppropriateAlliancesCmd : GameCmd<FindAppropriateAlliancesCmd.Input, FindAppropriateAlliancesCmd.Output>
	{
		/// <summary>
		/// Paging starts at fromPosition and asks for count items, 30 by default, so the second
		/// page at the default size would use fromPosition 30.
		/// </summary>
		public FindAppropriateAlliancesCmd(int userLevel, Language? language, int fromPosition = 0, int count = 30)
		{
			this.Init("Alliance.FindAppropriateAlliances", new FindAppropriateAlliancesCmd.Input
			{
				UserLevel = userLevel,
				AllianceLanguage = language,
				FromPosition = fromPosition,
				Count = count
			});
		}

		protected override void OnOk(FindAppropriateAlliancesCmd.Output result)
		{
			// A null result leaves the notes cache untouched. Only the notes are stored here; the
			// search items stay in the response for the caller.
			if (result != null)
			{
				AppModel.AllianceNotes.Update(result.AllianceNotes);
			}
		}

		public class Input
		{
			[JsonAttribute("l")]
			public int UserLevel;

			[JsonAttribute("a")]
			public Language? AllianceLanguage;

			[JsonAttribute("f")]
			public int FromPosition;

			[JsonAttribute("c")]
			public int Count;
		}

		public class Output
		{
			[JsonAttribute("a")]
			public List<AllianceSearchItem> AllianceSearchItems;

			[JsonAttribute("n")]
			public List<AllianceNote> AllianceNotes;
		}
	}
}
