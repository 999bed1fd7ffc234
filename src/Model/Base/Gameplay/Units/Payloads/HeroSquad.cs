using Json;

namespace Assets.Model.Base.Gameplay.Units.Payloads
{
	/// <summary>
	/// Troops that march with the hero, kept apart from the unit's main troops.
	/// </summary>
	public class HeroSquad
	{
		[Json.Json("t")]
		public Troops.Troops Troops;
	}
}
