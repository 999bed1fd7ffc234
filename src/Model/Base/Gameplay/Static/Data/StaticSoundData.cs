/*
 * Maps action types, building ids and string keys to sound names or localized texts, lists
 * background music, and looks up a building's sound.
 */
using Assets.Model.Base.Common.Localization;
using Json;
using System.Collections.Generic;

namespace Assets.Model.Base.Gameplay.Static.Data {
	public class StaticSoundData
	{
		[Json.Json("a")]
		public Dictionary<ActionSoundType, string> ActionSounds;

		[Json.Json("b")]
		public Dictionary<int, string> BuildingSounds;

		[Json.Json("w")]
		public Dictionary<string, List<LocalizedText>> WizardSounds;

		[Json.Json("m")]
		public List<string> BackgroundMusic;

		public string GetBuildingSound( int buildingId )
		{
			string result;
			// An unknown building id leaves result null.
			BuildingSounds.TryGetValue( buildingId, out result );
			return result;
		}
	}
}
