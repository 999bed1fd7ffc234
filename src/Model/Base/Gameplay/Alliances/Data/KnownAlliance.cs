/*
 * Models relations with other alliances. Each KnownAlliance has three state objects, initiating,
 * active and terminating, and any of them may be null. KnownAllianceData groups the pending
 * proposal, the known alliances and the incoming requests. Its Update replaces those three
 * references with the incoming ones, so the lists are shared rather than copied.
 */
using System;
using System.Collections.Generic;
using Json;

namespace Assets.Model.Base.Gameplay.Alliances.Data
{
	public class KnownAllianceStateInitiating
	{
		[Json("t")]
		public KnownAllianceType Type;

		[Json("d")]
		public DateTime? InitiatedDate;

		[Json("c")]
		public bool Cancelling;
	}

	public class KnownAllianceStateActive
	{
		[Json("t")]
		public KnownAllianceType Type;

		[Json("d")]
		public DateTime? ActivatedDate;
	}

	public class KnownAllianceStateTerminating
	{
		[Json("d")]
		public DateTime TerminationDate;

		[Json("t")]
		public long TerminatorAllianceId;

		[Json("c")]
		public bool Confirmed;

		[Json("b")]
		public bool Cancelling;
	}

	/// <summary>
	/// KnownAllianceWrapper treats a non-null ActiveState as an active relation. For non-diplomats
	/// it keeps only those entries and clears the other two states.
	/// </summary>
	public class KnownAlliance
	{
		[Json("a")]
		public long AllianceId;

		[Json("i")]
		public KnownAllianceStateInitiating InitiatingState;

		[Json("c")]
		public KnownAllianceStateActive ActiveState;

		[Json("d")]
		public KnownAllianceStateTerminating TerminatingState;
	}

	public class KnownAllianceData : IUpdatable<KnownAllianceData>
	{
		[Json("p")]
		public KnownAllianceProposal Proposal;

		[Json("k")]
		public List<KnownAlliance> KnownAlliances;

		[Json("r")]
		public List<KnownAllianceRequest> KnownAllianceRequests;

		public KnownAllianceData()
		{

		}

		public void Update(UserEditContext user, KnownAllianceData other)
		{
			Proposal = other.Proposal;
			KnownAlliances = other.KnownAlliances;
			KnownAllianceRequests = other.KnownAllianceRequests;
		}

		public int CalcHash()
		{
			return 0;
		}
	}

	public class KnownAllianceProposal
	{
		[Json("t")]
		public KnownAllianceType Type;
		
		[Json("d")]
		public DateTime Date;
	}

	public class KnownAllianceRequest
	{
		[Json("a")]
		public long FromAllianceId;

		[Json("t")]
		public KnownAllianceType Type;

		[Json("d")]
		public DateTime Date;
	}

	
}
