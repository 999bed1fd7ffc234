using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay.Common.SceneObjects;
using Assets.Model.Base.Gameplay.Common.SceneObjects.Info;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Users;

namespace Assets.Model.Base.Gameplay.Artifacts {
    /// <summary>
    /// Artifacts-related logic colleciton for user client.
    /// </summary>
	[SuppressMessage("ReSharper", "MemberCanBePrivate.Global")]
    public class ArtifactWrapper : ArtifactWrapperReadOnly {
		public ArtifactWrapper(User user, UserWrapper userWrapper) : base(user, userWrapper) {}

		/// <summary>
		/// Number of bought artifact storage slots, i.e. 
		/// <see cref="Data.UserArtifactData.StorageSlotsBought"/>.
		/// Required in reduce numerous calls to ArtifactData.
		/// </summary>
		public int StorageSlotsBought {
			get { return ArtifactData.StorageSlotsBought; }
			set { ArtifactData.StorageSlotsBought = value; }
		}
		/// <summary>
		/// Number of available artifact storage slots, i.e. 
		/// <see cref="Data.UserArtifactData.StorageSlotsAvailable"/>.
		/// Required in reduce numerous calls to ArtifactData.
		/// </summary>
		public int StorageSlotsAvailable {
			get { return ArtifactData.StorageSlotsAvailable; }
			set { ArtifactData.StorageSlotsAvailable = value; }
		}
		/// <summary>
		/// Next object Id for newly created artifacts (or other objects). 
		/// <see cref="Data.UserArtifactData.NextObjectId"/>.
		/// </summary>
		private long NextObjectId { get { return ArtifactData.NextObjectId; } set { ArtifactData.NextObjectId = value; } }
		/// <summary>
		/// Last time user has been gotten artifact for the first time (e.g. by heal attack).
		/// </summary>
		private DateTime? LastTimeGotArtifact { get { return ArtifactData.LastTimeGotArtifact; } set { ArtifactData.LastTimeGotArtifact = value; } }

		public int ActiveSlotsBought {
			get { return ArtifactData.ActiveSlotsBought; }
			set { ArtifactData.ActiveSlotsBought = value; }
		}

		#region LogicMethods
		/// <summary>
		/// Replaces the whole artifact set and layout with the given lists, so an artifact missing
		/// from them is dropped; a duplicate Id in artifacts throws on Add, with the dictionary
		/// already cleared.
		/// </summary>
		public void UpdateArtifacts(List<long> layout, List<SceneObject> artifacts) {
			ArtifactData.Artifacts.Clear();
			foreach (SceneObject artifact in artifacts) {
				ArtifactData.Artifacts.Add(artifact.Id, artifact);
			}
			ArtifactsLayout.Clear();
			ArtifactsLayout.AddRange(layout);
			LayoutChanged.Enqueue();
		}

		/// <summary>
		/// Sorting the Temporary Storage excluding new Artifact if any.
		/// </summary>
		public void SortTempStorage(){
			var artifactData = GameData.ArtifactData;
			 // Works on a copy so the LINQ query never reads the list it writes into; the result
			 // is then stored as a new list.
			 var temporaryStorageItems = artifactData.ArtifactsLayout.ToArray();
			//Exclude new Artifact (if there is any) from sorting
			temporaryStorageItems.Skip(TempLowerBound).Take(TemporarySlots).OrderByDescending(aid => aid <= 0 ? 0 : artifactData.Artifacts[aid].ConstructionInfo.ConstructionFinishTime?.Ticks ?? long.MaxValue).ToArray().CopyTo(temporaryStorageItems, TempLowerBound);
			artifactData.ArtifactsLayout = new List<long> (temporaryStorageItems);
		}

		/// <summary>
		/// Unlocks single user's storage slot unlocked by recent purchase if it is required.
		/// </summary>
		public void UnlockStorageSlotIfPossible() {
			// Looks for the first locked slot (-1) from index 16 onward; slots before 16 are never
			// unlocked here, and with no locked slot the call does nothing.
			int slotIndex = ArtifactsLayout.IndexOf(LockedArtifactSlot, StorageLowerBound);
			if(slotIndex == -1)
				return;
			// 0 marks an empty but usable slot, as opposed to -1 for a locked one.
			ArtifactsLayout[slotIndex] = OpenArtifactSlot;
			LayoutChanged.Enqueue();
		}

		/// <summary>
		/// Add artifact to user's Temporary Storage.
		/// <param name="replacedArtifact">Artifact(NOT ITS ID!) replaced by created one</param>
		/// </summary>
		public long AddArtifact(SceneObjectType type, out SceneObject replacedArtifact) {
			replacedArtifact = null;
			var artifact = SceneObject.MakeArtifact(type.Id, Wrapper.Normalization.Time, type.ArtifactInfo.ActiveDays .Value);

			//we should always add artifact at the end
			// -> construction start and finish times are known, not speculative
			artifact.ConstructionInfo.ConstructionStartTime = Wrapper.Normalization.Time;
			// The expiry is set to the moment of adding plus TemporaryStorageLiveDays, e.g. 3 days
			// added to now.
			artifact.ConstructionInfo.ConstructionFinishTime = Wrapper.Normalization.Time + TimeSpan.FromDays(StaticData.Current.ArtifactData.TemporaryStorageLiveDays);

			artifact.ArtifactInfo.StorageId = ArtifactStorageId.TemporaryStorage;
			long id = NextObjectId++;
			artifact.Id = id;
            int temporaryStorageInsertIndex = ArtifactWrapperReadOnly.GetTemporaryStorageInsertIndex(ArtifactData);
			// An occupied insert slot means the storage is full: its artifact is handed back
			// through replacedArtifact and removed before the new one takes the slot.
			long replacedArtifactId = ArtifactsLayout[temporaryStorageInsertIndex];
			if (replacedArtifactId != OpenArtifactSlot) {
			    replacedArtifact = Artifacts[replacedArtifactId];
                Remove(replacedArtifactId);
			}
			ArtifactsLayout[temporaryStorageInsertIndex] = artifact.Id;
			Artifacts.Add(artifact.Id, artifact);
			LastTimeGotArtifact = Wrapper.Normalization.Time;
			// The sort can move the new artifact away from the insert index, so callers should
			// find it by id, not by position.
			SortTempStorage();
			LayoutChanged.Enqueue();
			return id;
		}

		/// <summary>
		/// Expects artifactId to still be in the layout; if it is absent, FindIndex gives -1 and
		/// the indexer throws. NextObjectId is not rolled back and the layout is not re-sorted.
		/// </summary>
		public void UndoAddArtifact(long artifactId, SceneObject replacedArtifact) {
			int artifactIndex = ArtifactsLayout.FindIndex(id => id == artifactId);

			if (replacedArtifact != null) {
				Artifacts.Remove(artifactId);
				Artifacts.Add(replacedArtifact.Id, replacedArtifact);
				ArtifactsLayout[artifactIndex] = replacedArtifact.Id;
			} else {
				Artifacts.Remove(artifactId);
				ArtifactsLayout[artifactIndex] = OpenArtifactSlot;
			}
		}

		/// <summary>
		/// Find artifact with specific id on base, remove it from base and from layout.
		/// </summary>
		/// <param name="id">Client object id (ConstrcutionId, ArtifactId, etc.).</param>
		public void Remove(long id) {
			// First throws when the id is absent, so the id must exist in Artifacts.
			var kvp = Artifacts.First(a => a.Key == id);
			Artifacts.Remove(kvp.Key);
			bool found = false;
			List<long> currentLayout = ArtifactsLayout;
			// Only the first layout entry holding the id is cleared.
			for (int i = 0; i < currentLayout.Count; i++)
				if (currentLayout[i] == kvp.Key) {
					currentLayout[i] = OpenArtifactSlot;
					found = true;
					break;
				}
			// Layout listeners are told only when a slot changed; the dictionary removal alone
			// raises no event.
			if (found)
				LayoutChanged.Enqueue();
		}
		#endregion
    }
}
