/*
 * Saved city skin state: purchased skin ids, current skin and last purchase time, under short JSON
 * keys.
 */
using System;
using System.Collections.Generic;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Users;
using Json;

namespace Assets.Model.Base.Gameplay.SectorScene {
public class UserCitySkinData : IUpdatable<UserCitySkinData> {
	[JsonAttribute("p")] public List<int> PurchasedSkinTypeIds;
	[JsonAttribute("c")] public int CurrentSkinTypeId;

	[JsonAttribute("d")] public DateTime LastPurchaseTime;

	public void Update(UserEditContext user, UserCitySkinData other) {
		PurchasedSkinTypeIds = other.PurchasedSkinTypeIds;
		LastPurchaseTime = other.LastPurchaseTime;
		// The list and time are copied every time, but OnSkinChanged fires only when
		// UpdatableUtils.Update reports the current skin id changed.
		if (UpdatableUtils.Update(ref CurrentSkinTypeId, other.CurrentSkinTypeId)) {
			user.Sector.OnSkinChanged.Enqueue();
		}
	}

	public int CalcHash() {
		int result = CurrentSkinTypeId;
		// Each step multiplies by 397 before the XOR, since * binds tighter than ^.
		result = result * 397 ^ LastPurchaseTime.GetHashCode();
		result = result * 397 ^ UpdatableUtils.CalcHash(PurchasedSkinTypeIds, o => o);
		return result;
	}
}
}
