/*
 * Holds a user's artifact state in JSON-serialized form and keeps it in step with another copy.
 * Update copies the counters and timestamp, merges the artifact dictionary through UpdatableUtils,
 * and replaces the slot layout only when it differs, so LayoutChanged fires just on real layout
 * changes. CalcHash folds the fields into one int.
 */
using System;
using System.Collections.Generic;
using Assets.Model.Base.Common.Analytics;
using Assets.Model.Base.Gameplay.Common.SceneObjects;
using Assets.Model.Base.Gameplay.Users;
using Assets.Model.Base.Gameplay.Users.Data;

namespace Assets.Model.Base.Gameplay.Artifacts.Data {
    /// <summary>
    /// Entry of the IssuedArtifacts list: when an artifact of a type was issued, from which source,
    /// and optional losses points.
    /// </summary>
    public class IssuedArtifact {
        [Json.Json("d")]
        public DateTime Date;
        [Json.Json("i")]
        public int TypeId;
        [Json.Json("p")]
        public double? LossesPoints;
        [Json.Json("s")]
        public ArtifactIssueSource Source;
	}
    public class UserArtifactData : IUpdatable<UserArtifactData> {
		[Json.Json("n")]
		public long NextObjectId;

		[Json.Json("c")]
		public int StorageSlotsAvailable;

        [Json.Json("f")]
        public int StorageSlotsGivenForFriends;

		[Json.Json("b")]
		public int StorageSlotsBought;

		[Json.Json("x")]
		public int ActiveSlotsBought;

        [Json.Json("z")]
        public int ActiveSlotsOpenedForFriends;

        /// <summary>
        /// Id to Wrapper. Wrapper.Id = Id. 
        /// </summary>
        [Json.Json("a")]
        public Dictionary<long, SceneObject> Artifacts;

		/// <summary>
		/// Slot-ordered artifact ids; each entry is either a key of Artifacts or a slot marker such
		/// as the open or locked values the wrapper writes.
		/// </summary>
		[Json.Json("l")]
		public List<long> ArtifactsLayout;

        [Json.Json("t")]
        public DateTime? LastTimeGotArtifact;

        /// <summary>
        /// Losses Points from User's Artifact Deal
        /// /// </summary>
        [Json.Json("p")]
        public long EarnedLossesPoints;

        // this one is obsolete
        [Json.Json("o")]
		public List<IssuedArtifact> IssuedArtifacts;

		public void Update(UserEditContext user, UserArtifactData other) {
			NextObjectId = other.NextObjectId;
			StorageSlotsAvailable = other.StorageSlotsAvailable;
		    StorageSlotsGivenForFriends = other.StorageSlotsGivenForFriends;
			StorageSlotsBought = other.StorageSlotsBought;
			ActiveSlotsBought = other.ActiveSlotsBought;
            ActiveSlotsOpenedForFriends = other.ActiveSlotsOpenedForFriends;
			LastTimeGotArtifact = other.LastTimeGotArtifact;
            EarnedLossesPoints = other.EarnedLossesPoints;

			UpdatableUtils.Update(user, ref Artifacts, other.Artifacts,
				(u, t, o) => t.Update(u, o));
		    // The layout is cleared and refilled in place, so code holding this list instance sees
		    // the new entries; the notice goes to the wrapper's LayoutChanged queue.
		    if (IsLayoutChanged(other)) {
                ArtifactsLayout.Clear();
                ArtifactsLayout.AddRange(other.ArtifactsLayout);
                user.ArtifactData.LayoutChanged.Enqueue();
		    }
		}

        /// <summary>
        /// Compares counts first, then position by position; for [5, 0] against [5, 7] it returns
        /// true at index 1. Both lists must be non-null.
        /// </summary>
        private bool IsLayoutChanged(UserArtifactData other) {
            if (ArtifactsLayout.Count != other.ArtifactsLayout.Count)
                return true;
            for (int i = 0; i < ArtifactsLayout.Count; i++) 
                if (ArtifactsLayout[i] != other.ArtifactsLayout[i])
                    return true;
            return false;
        }

	    public int CalcHash() {
            var hashCode = NextObjectId.GetHashCode();
            // Each step multiplies the running value by 397 and XORs in the next field, so field
            // order affects the result; with NextObjectId 1 and StorageSlotsAvailable 2 this step
            // gives 1 * 397 ^ 2 = 399.
            hashCode = (hashCode * 397) ^ StorageSlotsAvailable;
            hashCode = (hashCode * 397) ^ StorageSlotsGivenForFriends;
            hashCode = (hashCode * 397) ^ StorageSlotsBought;
            hashCode = (hashCode * 397) ^ ActiveSlotsBought;
            hashCode = (hashCode * 397) ^ ActiveSlotsOpenedForFriends;
            hashCode = (hashCode * 397) ^ LastTimeGotArtifact.GetHashCode();
            hashCode = (hashCode * 397) ^ EarnedLossesPoints.GetHashCode();
            // A null collection adds 0 before mixing.
            hashCode = (hashCode * 397) ^ (Artifacts != null ? UpdatableUtils.CalcHash(Artifacts, kvp => kvp.Value.CalcHash()) : 0);
            hashCode = (hashCode * 397) ^ (ArtifactsLayout != null ? UpdatableUtils.CalcHash(ArtifactsLayout, null) : 0);
            hashCode = (hashCode * 397) ^ (IssuedArtifacts != null ? UpdatableUtils.CalcHash(IssuedArtifacts, null) : 0);
            return hashCode;
		}
	}
}
