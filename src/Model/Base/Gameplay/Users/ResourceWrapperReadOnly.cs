/*
 * Wraps a user account's resource totals, together with per-hour, limit and consumption figures
 * that are cached from sector calculations. The read-only base answers queries against the account
 * resources and the cached limit. The derived ResourceWrapper adds the mutations: set, add,
 * subtract, refreshing the cached figures and replacing account data. ResourcesLimit starts as a
 * fresh Resources and only reflects the sector after Cache is called.
 */
using System.Collections.Generic;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Normalization;
using Assets.Model.Base.Gameplay.Users.Data;

namespace Assets.Model.Base.Gameplay.Users {
	public abstract class ResourceWrapperReadOnly {
		protected readonly UserAccount Data;

		public Resources ResourcesPerHourByBuildings = new Resources();
		public Resources ResourcesPerHour = new Resources();
		public Resources ResourcesLimit = new Resources();
		public Resources ResourcesConsumedByTroops = new Resources();
		public Resources ResourcesConsumedByBuildings = new Resources();
		public Resources ResourcesMiningPerHour = new Resources();
		public List<LocalStorageBuilding> LocalStorageBuildings = new List<LocalStorageBuilding>();

		protected ResourceWrapperReadOnly(User user) {
			// The account is taken from the user's game data when the wrapper is built; every
			// later operation reads or changes this same account.
			Data = user.GameData.Account.MustBeUpdatable();
		}

		/// <summary>
		/// The first component may go as low as double.MinValue, while the others are floored at
		/// zero.
		/// </summary>
		public static readonly Resources MinAccountResourcesLimit = new Resources(double.MinValue, 0, 0, 0, 0, 0, 0);

		public Resources Raw {
			get { return Data.Resources; }
		}
		
		public bool IsEnough(Resources resources) {
			return Data.Resources.CanSubstract(resources);
		}

		public Resources Threshold(Resources max) {
			// A clone of the values before clamping is returned; the account itself is clamped in
			// place.
			Resources original = Data.Resources.Clone();
			Data.Resources.Threshold(MinAccountResourcesLimit, max);
			return original;
		}

		/// <summary>
		/// Priority is Money, then Uranium, Silver, Titanite: for Money 0, Uranium 3 and Silver 5,
		/// Uranium is returned; null or no positive amount gives Money.
		/// </summary>
		public ResourceTypeId GetResourceTypeId(Resources resources) {
			if (resources == null) {
				return ResourceTypeId.Money;
			}
			if (resources.Money > 0) {
				return ResourceTypeId.Money;
			}
			if (resources.Uranium > 0) {
				return ResourceTypeId.Uranium;
			}
			if (resources.Silver > 0) {
				return ResourceTypeId.Silver;
			}
			if (resources.Titanite > 0) {
				return ResourceTypeId.Titanite;
			}
			return ResourceTypeId.Money;
		}

		public bool CanAddWithoutLost(Resources resources) {
			// Adding to a clone leaves the account unchanged; the result is compared against the
			// limit stored by Cache.
			return Data.Resources.Clone().Add(resources).LessOrEquals(ResourcesLimit);
		}
	}

	public class ResourceWrapper : ResourceWrapperReadOnly {
		public ResourceWrapper(User user) : base(user) { }

		public void Set(Resources resources) {
			// This replaces the account's resource object rather than copying values into it.
			Data.Resources = resources;
		}

		public void Add(Resources resources) {
			Data.Resources.Add(resources);
		}

		public void Substract(Resources resources) {
			Data.Resources.Substract(resources);
		}

		public void Cache(SectorResources sectorResources, Resources troopsResources) {
			// All seven cached figures are refreshed together, so reads after this call all come
			// from the same sector calculation.
			ResourcesPerHourByBuildings = sectorResources.BuildingsMining;
			ResourcesPerHour = sectorResources.RealPerHourWithoutStorage;
			ResourcesLimit = sectorResources.Limit;
			ResourcesConsumedByTroops = troopsResources;
			ResourcesConsumedByBuildings = sectorResources.BuildingConsumption;
			ResourcesMiningPerHour = sectorResources.MiningPerHour;
			LocalStorageBuildings = sectorResources.LocalStorageBuildings;
		}

		public void UpdateAccount(UserAccount account) {
			Data.Update(UserEditContext.Current, account);
		}
	}
}
