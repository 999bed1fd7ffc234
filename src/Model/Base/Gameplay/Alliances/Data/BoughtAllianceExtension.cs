/*
 * Links an extension id to the id of the alliance it was bought for.
 */
using Assets.Model.Base.Common;
using Json;

#pragma warning disable 414

namespace Assets.Model.Base.Gameplay.Alliances.Data
{
	public class BoughtAllianceExtension
	{
		[Json("a")]
		public long AllianceId;

		[Json("i")]
		public int ExtensionId;
	}
}
