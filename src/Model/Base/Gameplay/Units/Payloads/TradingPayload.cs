using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Technologies;
using Json;

namespace Assets.Model.Base.Gameplay.Units.Payloads
{
	/// <summary>
	/// Cargo of a caravan unit: resources or a drawing part, with the caravans that carry it.
	/// </summary>
	public class TradingPayload
	{
		[Json.Json("r")]
		public Resources Resources;

		[Json.Json("d")]
		public DrawingPart DrawingPart;

		[Json.Json("n")]
		public int NumberOfCaravans;

		[Json.Json("s")]
		public double CaravanSpeed;

		public override int GetHashCode()
		{
			unchecked
			{
				int result = Resources != null ? Resources.GetHashCode() : 0;
				result = (result * 397) ^ (DrawingPart != null ? DrawingPart.GetHashCode() : 0);
				result = (result * 397) ^ NumberOfCaravans;
				result = (result * 397) ^ CaravanSpeed.GetHashCode();
				return result;
			}
		}
	}
}
