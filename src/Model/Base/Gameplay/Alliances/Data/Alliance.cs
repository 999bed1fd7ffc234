/*
 * Top-level alliance record merged from server data. Update copies the scalar fields, passes the
 * nested game data through UpdatableUtils, and then queues the user's alliance change event.
 */
using Assets.Model.Base.Common;
using Assets.Model.Base.Common.Settings;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Network.GameServer;
using Json;

namespace Assets.Model.Base.Gameplay.Alliances.Data
{
	public class Alliance : IUpdatable<Alliance>
	{
		[JsonAttribute("i")]
		public long Id;
		[JsonAttribute("n")]
		public string Name;
		[JsonAttribute("s")]
		public int SegmentId;
		[JsonAttribute("p")]
		public int RatingLevelPos;
		[JsonAttribute("v")]
		public double RatingValue;
		[JsonAttribute("d")]
		public AllianceGameData GameData;

		public void Update(UserEditContext user, Alliance other)
		{
			Id = other.Id;
			Name = other.Name;
			RatingValue = other.RatingValue;
			RatingLevelPos = other.RatingLevelPos;
			SegmentId = other.SegmentId;

			// Passed by ref, so the helper can either merge into the existing GameData object or
			// replace it.
			UpdatableUtils.Update(user, ref GameData, other.GameData);
			// Enqueued on every Update call, whether or not any value differed.
			user.Alliance.OnChanged.Enqueue();
		}

		public int CalcHash()
		{
			return 0;
		}
	}
}
