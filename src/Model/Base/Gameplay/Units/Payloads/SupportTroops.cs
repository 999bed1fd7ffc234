using Json;

namespace Assets.Model.Base.Gameplay.Units.Payloads
{
	/// <summary>
	/// Troops another player added to a unit in support.
	/// </summary>
	public class SupportTroops
	{
		[Json.Json("o")]
		public long OwnerUserId;

		[Json.Json("t")]
		public Troops.Troops Troops;
	}
}
