/*
 * Records one opened treasure box: its sequence id, the box as resources, and the user whose box
 * it was.
 */
using Assets.Model.Base.Gameplay.Common;
using Json;

namespace Assets.Model.Base.Gameplay.Misc.Treasures
{
	public class OpenTreasureBoxDto
	{
		[Json("i")]
		public long? BoxId;
		[Json("b")]
		public Resources Box;
		[Json("u")]
		public long UserId;
	}
}
