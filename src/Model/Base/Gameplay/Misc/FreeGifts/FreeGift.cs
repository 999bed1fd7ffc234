/*
 * Serialized gift record: the sender's social ID, the resources given, a social request ID, a
 * bonus flag, and the creation date as both text and DateTime.
 */
using System;
using Assets.Model.Base.Gameplay.Common;
using Json;

namespace Assets.Model.Base.Gameplay.Misc.FreeGifts
{
	public class FreeGift
	{
		[JsonAttribute("f")]
		public string FromSocialId;

		[JsonAttribute("r")]
		public Resources Resources;

		[JsonAttribute("i")]
		public string SocialRequestId;

		[JsonAttribute("t")]
		public string DateCreated;

		[JsonAttribute("b")]
		public bool Bonus;

		[JsonAttribute("dt")]
		public DateTime DateCreatedRaw;
	}
}
