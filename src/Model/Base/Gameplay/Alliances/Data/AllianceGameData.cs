/*
 * Aggregated game state of an alliance. Update copies the plain fields and assigns several
 * sub-objects by reference. Six sub-objects go through UpdatableUtils so they can be merged, and
 * MembershipData's own Update queues the membership events. ChangeRevision raises the revision
 * locally until the next Update overwrites it with the server value.
 */
using System;
using Assets.Model.Base.Common;
using Assets.Model.Base.Common.Settings;
using Assets.Model.Base.Gameplay.Alliances.Notes;
using Assets.Model.Base.Network.GameServer;
using Json;
using UnityEngine;

namespace Assets.Model.Base.Gameplay.Alliances.Data
{
	public class AllianceGameData : IUpdatable<AllianceGameData>
	{
		[JsonAttribute("r")]
		public long Revision;
		[JsonAttribute("d")]
		public bool DeletionInProgress;
		[JsonAttribute("c")]
		public bool DeletionCannotBeCancelled;
		[JsonAttribute("b")]
		public DateTime? CreationTime;
		[JsonAttribute("e")]
		public DateTime? DeletionTime;
		[JsonAttribute("a")]
		public AllianceAppearanceData AppearanceData;
		[JsonAttribute("m")]
		public AllianceMembershipData MembershipData;
		[JsonAttribute("x")]
		public AllianceDiplomacyData DiplomacyData;
		[JsonAttribute("w")]
		public KnownAllianceData KnownAllianceData;
		[JsonAttribute("t")]
		public AllianceTowerData TowerData;
		[JsonAttribute("h")]
		public AllianceAchievementData AchievementData;
		[JsonAttribute("y")]
		public AllianceMessageData MessageData;
		[JsonAttribute("l")]
		public DateTime? LastTimeRenamed;
		[JsonAttribute("n")]
		public AllianceAcademyData AcademyData;
		[JsonAttribute("s")]
		public AllianceEventData EventData;
		[JsonAttribute("p")]
		public AlliancePermissionData PermissionData;
		[JsonAttribute(".w")]
		public AllianceWallData WallData;

		[JsonAttribute(".wo")]
		public long? OccupiedWonderId;
		[JsonAttribute(".wb")]
		public int? AppliedWonderBonus;
		[JsonAttribute(".wi")]
		public long? WonderId;
		[JsonAttribute(".k")]
		public bool IsKing;

		/// <summary>
		/// Local increment only; the next Update replaces Revision with other.Revision.
		/// </summary>
		public void ChangeRevision()
		{
			Revision++;
		}

		/// <summary>
		/// Returns 0 when TowerData or its OccupiedTowerIds list is null, otherwise the number of
		/// IDs in the list.
		/// </summary>
		public int GetTowersCount()
		{
			if (TowerData == null)
				return 0;
			return TowerData.OccupiedTowerIds == null ? 0 : TowerData.OccupiedTowerIds.Count;
		}

		public void Update(UserEditContext user, AllianceGameData other)
		{
			Revision = other.Revision;
			DeletionInProgress = other.DeletionInProgress;
			DeletionCannotBeCancelled = other.DeletionCannotBeCancelled;
			CreationTime = other.CreationTime;
			DeletionTime = other.DeletionTime;
			LastTimeRenamed = other.LastTimeRenamed;
			// AppearanceData is not assigned here; it is merged below into the existing object.
			DiplomacyData = other.DiplomacyData;
			AchievementData = other.AchievementData;
			MessageData = other.MessageData;
			AcademyData = other.AcademyData;
			EventData = other.EventData;
			OccupiedWonderId = other.OccupiedWonderId;
			AppliedWonderBonus = other.AppliedWonderBonus;
			WonderId = other.WonderId;
			IsKing = other.IsKing;

			UpdatableUtils.Update(user, ref AppearanceData, other.AppearanceData);
			// Passed by ref, so the existing MembershipData can run its own Update, which resets
			// the member cache and queues membership events.
			UpdatableUtils.Update(user, ref MembershipData, other.MembershipData);
			UpdatableUtils.Update(user, ref KnownAllianceData, other.KnownAllianceData);
			UpdatableUtils.Update(user, ref PermissionData, other.PermissionData);
			UpdatableUtils.Update(user, ref TowerData, other.TowerData);
			UpdatableUtils.Update(user, ref WallData, other.WallData);
		}

		public int CalcHash()
		{
			return 0;
		}
	}
}
