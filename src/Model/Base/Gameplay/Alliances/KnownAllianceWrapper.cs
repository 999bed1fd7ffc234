/*
 * Gives an editable view over the alliance's known-alliance data. It adds and removes relations
 * and requests by alliance id, exposes the proposal and merges a full alliance refresh. On
 * refresh, users who cannot make diplomatic decisions get no requests and only active relations,
 * with initiating and terminating state cleared. Diplomats get the lists as received.
 */
using System.Collections.Generic;
using Assets.Model.Base.Gameplay.Alliances.Data;
using Assets.Model.Base.Network.GameServer.Dto;

namespace Assets.Model.Base.Gameplay.Alliances
{
	public class KnownAllianceWrapper : KnownAllianceWrapperReadOnly
	{
		public void AddKnownAlliance(KnownAlliance knownAlliance)
		{
			KnownData.KnownAlliances.Add(knownAlliance);
		}

		public void RemoveKnownAllianceRequest(long id)
		{
			// Removes every request from that alliance; nothing happens when none match.
			KnownData.KnownAllianceRequests.RemoveAll(kr => kr.FromAllianceId == id);
		}

		public void RemoveKnownAlliance(long id)
		{
			KnownData.KnownAlliances.RemoveAll(ka => ka.AllianceId == id);
		}
		
		public KnownAllianceProposal Proposal {
			get
			{
				return KnownData.Proposal;
			}
			set
			{
				KnownData.Proposal = value;
			}
		}

		public void UpdateOnFullAllianceRefresh(UserEditContext user, AllianceResponseDto dto)
		{
			if (dto.KnownAllianceData == null)
				return;

			// A missing current member is treated as a non-diplomat.
			bool isDiplomat = user.Alliance.CurrentMember != null && user.Alliance.CurrentMember.CanMakeDiplomaticDecision;

			if (KnownData == null)
			{
				// First load stores the dto, filtered for non-diplomats as on later refreshes.
				if (!isDiplomat)
				{
					dto.KnownAllianceData.KnownAllianceRequests = new List<KnownAllianceRequest>();
					dto.KnownAllianceData.KnownAlliances = dto.KnownAllianceData.KnownAlliances.FindAll(ka => ka.ActiveState != null);
					foreach (var knownAlliance in dto.KnownAllianceData.KnownAlliances)
					{
						knownAlliance.InitiatingState = null;
						knownAlliance.TerminatingState = null;
					}
				}
				user.Alliance.SetKnownAllianceData(dto.KnownAllianceData);
			}
			else
			{
				KnownData.KnownAllianceRequests = isDiplomat ? dto.KnownAllianceData.KnownAllianceRequests : new List<KnownAllianceRequest>();
				// The proposal is copied for every user, diplomat or not.
				KnownData.Proposal = dto.KnownAllianceData.Proposal;
				if (isDiplomat)
				{
					KnownData.KnownAlliances = dto.KnownAllianceData.KnownAlliances;
				}
				else
				{
					// A new list is built instead of filtering in place. The kept entries are
					// still the dto's own objects, with their non-active states cleared.
					var nextKnownAlliances = new List<KnownAlliance>();
					foreach (var knownAlliance in dto.KnownAllianceData.KnownAlliances)
					{
						if (knownAlliance.ActiveState != null)
						{
							knownAlliance.InitiatingState = null;
							knownAlliance.TerminatingState = null;
							nextKnownAlliances.Add(knownAlliance);
						}
					}
					KnownData.KnownAlliances = nextKnownAlliances;
				}
			}
		}
	}
}
