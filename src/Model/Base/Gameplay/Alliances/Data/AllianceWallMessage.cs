/*
 * Describes one wall message: creator, group, type, icon, text, map position, requested resources,
 * drawing or troops kind, state, grouping tag and the ranks it is available for. CalcHash uses
 * only Id and Revision, so ChangeRevision is the only thing that makes an edited message hash
 * differently. WallMessageState, WallReinforcements and TroopsSharingInfo hold the sent resources,
 * reinforcement totals and per-user shared troops.
 */
using System;
using System.Collections.Generic;
using Assets.Model.Base.Common;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Map;
using Assets.Model.Base.Gameplay.Technologies;
using Assets.Model.Base.Gameplay.Troops;
using Assets.Model.Base.Gameplay.Units;
using Json;

#pragma warning disable 414

namespace Assets.Model.Base.Gameplay.Alliances.Data
{
	public class AllianceWallMessage
	{
		[Json("i")]
		public long Id;

		[Json("r")]
		public int Revision;

		[Json("c")]
		public long CreatorId;

		[Json("g")]
		public WallMessageGroupId GroupId;

		[Json("t")]
		public WallMessageTypeId TypeId;

		[Json("o")]
		public WallMessageIconTypeId Icon;

		[Json("tk")]
		public TroopsKindToReview? RequestedTroopsKind;

		[Json("d")]
		public string Title;

		[Json("m")]
		public string Description;

		[Json("p")]
		public MapPos MapPos;

		[Json("e")]
		public DateTime? EventTime;

		[Json("rr")]
		public Resources RequestedResources;

		[Json("rd")]
		public DrawingPart RequestedDrawing;

		[Json("s")]
		public WallMessageState State;

		[Json("h")]
		public long? GroupingTag;
		
		[Json("a")]
		public List<AllianceMemberRankId> AvailableForRanks;

		public AllianceWallMessage()
		{
		}

		/// <summary>
		/// Call after editing a message in place; otherwise CalcHash returns the same value as
		/// before the edit.
		/// </summary>
		public void ChangeRevision()
		{
			++Revision;
		}

		public int CalcHash()
		{
			// Id is cast to int, so only its low 32 bits count. Example: Id 5 and Revision 2 give
			// 5*397 = 1985, and 1985 ^ 2 = 1987.
			int hash = (int)Id;
			hash = (hash * 397) ^ Revision;
			return hash;
		}

		public override int GetHashCode()
		{
			return CalcHash();
		}

		public static long GetUnitUniqueTag(Unit unit)
		{
			// Uses the same 397 multiply-and-XOR over owner user id and unit id. The result stays
			// in int range even though it is returned as long.
			int hash = (int)unit.OwnerUserId;
			hash = (hash * 397) ^ (int)unit.UnitId;
			return hash;
		}
	}

	public class WallMessageState
	{
		[Json("sr")]
		public Resources SentResources;

		[Json("st")]
		public WallReinforcements SentReinf;

		[Json("sd")]
		public List<TroopsSharingInfo> SharedTroopsData;
	}

	public class WallReinforcements
	{
		[Json("d")]
		public double Defence;

		[Json("c")]
		public long Count;
	}

	public class TroopsSharingInfo
	{
		[Json("i")]
		public long UserId;

		[Json("t")]
		public Troops.Troops Troops;
	}
}
