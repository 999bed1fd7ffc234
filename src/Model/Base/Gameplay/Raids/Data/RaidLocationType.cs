/*
 * Static description of a raid location type read from JSON: its id, localized name and
 * description, kind, three images (normal, middle and destroyed) and a size along X and Y.
 */
using Assets.Model.Base.Common.Localization;
using Json;

namespace Assets.Model.Base.Gameplay.Raids.Data
{
	public class RaidLocationType
	{
        [JsonAttribute("i")]
		public RaidLocationTypeId Id;
        [JsonAttribute("n")]
		public LocalizedText Name;
        [JsonAttribute("d")]
		public LocalizedText Description;

        [JsonAttribute("k")]
		public RaidLocationKindId KindId;

        [JsonAttribute(".p")]
		public string ImageUrl;
        [JsonAttribute(".mp")]
		public string MiddleImageUrl;
        [JsonAttribute(".dp")]
		public string DestoyedImageUrl;

        [JsonAttribute("sx")]
		public int SizeX;
        [JsonAttribute("sy")]
		public int SizeY;
	}
}
