using System.Collections.Generic;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Troops;
using Json;

namespace Assets.Model.Base.Gameplay.Units.Payloads
{
	/// <summary>
	/// Troops a unit carries: the main troops, the hero squad, other players' support troops and
	/// the resources taken on the way.
	/// </summary>
	public class TroopsPayload
	{
		[Json.Json("o")]
		public TroopsOrderId Order;

		[Json.Json("t")]
		public Troops.Troops Troops;

		[Json.Json("h")]
		public HeroSquad HeroSquad;

		[Json.Json("s")]
		public List<SupportTroops> SupportTroops;

		[Json.Json("r")]
		public Resources Resources;

		[Json.JsonSkip]
		public bool HeroSquadIsNullOrEmpty
		{
			get { return HeroSquad == null || HeroSquad.Troops == null || HeroSquad.Troops.IsEmpty; }
		}

		[Json.JsonSkip]
		public bool TroopsAndHeroSquadIsEmpty
		{
			get { return (Troops == null || Troops.IsEmpty) && HeroSquadIsNullOrEmpty; }
		}

		/// <summary>
		/// A shadow unit carries shadow troops only.
		/// </summary>
		[Json.JsonSkip]
		public bool IsShadow
		{
			get { return Troops != null && !Troops.IsEmpty && Troops.IsAllShadowTroops; }
		}

		[Json.JsonSkip]
		public bool HasSupport
		{
			get { return SupportTroops != null && SupportTroops.Count > 0; }
		}

		/// <summary>
		/// Every troop in the unit: main troops, hero squad and support.
		/// </summary>
		[Json.JsonSkip]
		public long TotalCount
		{
			get
			{
				long count = Troops != null ? Troops.Capacity() : 0;
				if (!HeroSquadIsNullOrEmpty)
					count += HeroSquad.Troops.Capacity();
				if (HasSupport)
				{
					foreach (var support in SupportTroops)
					{
						if (support.Troops != null)
							count += support.Troops.Capacity();
					}
				}
				return count;
			}
		}

		/// <summary>
		/// Copy whose troops can change without touching this payload.
		/// </summary>
		public TroopsPayload Clone()
		{
			return new TroopsPayload
			{
				Order = Order,
				Troops = Troops != null ? Troops.Clone() : null,
				HeroSquad = HeroSquad != null ? new HeroSquad { Troops = HeroSquad.Troops != null ? HeroSquad.Troops.Clone() : null } : null,
				SupportTroops = SupportTroops != null ? new List<SupportTroops>(SupportTroops) : null,
				Resources = Resources != null ? Resources.Clone() : null
			};
		}

		public SupportTroops GetSupportTroops(long userId)
		{
			if (SupportTroops == null)
				return null;
			foreach (var support in SupportTroops)
			{
				if (support.OwnerUserId == userId)
					return support;
			}
			return null;
		}

		public bool IsSupportedBy(long userId)
		{
			return GetSupportTroops(userId) != null;
		}

		/// <summary>
		/// Content hash over order and troop counts, so that an unchanged payload hashes the same.
		/// </summary>
		public override int GetHashCode()
		{
			unchecked
			{
				int result = (int)Order;
				result = (result * 397) ^ HashTroops(Troops);
				result = (result * 397) ^ (HeroSquadIsNullOrEmpty ? 0 : HashTroops(HeroSquad.Troops));
				if (SupportTroops != null)
				{
					foreach (var support in SupportTroops)
					{
						result = (result * 397) ^ support.OwnerUserId.GetHashCode();
						result = (result * 397) ^ HashTroops(support.Troops);
					}
				}
				result = (result * 397) ^ (Resources != null ? Resources.GetHashCode() : 0);
				return result;
			}
		}

		internal static int HashTroops(Troops.Troops troops)
		{
			if (troops == null || troops.CountByType == null)
				return 0;
			int result = 0;
			// Order-independent, as dictionary order is not fixed.
			foreach (var pair in troops.CountByType)
				result += unchecked(pair.Key * 397 ^ pair.Value.GetHashCode());
			return result;
		}
	}
}
