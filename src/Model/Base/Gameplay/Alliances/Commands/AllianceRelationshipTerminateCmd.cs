/*
 * Terminates a relationship. The server's answer decides the local effect: a date starts a
 * termination by this alliance, and no date either confirms the other side's termination or
 * removes the entry.
 */
using System;
using Assets.Model.Base.Gameplay.Alliances.Data;
using Assets.Model.Base.Network.GameServer;

namespace Assets.Model.Base.Gameplay.Alliances.Commands
{
    public class AllianceRelationshipTerminateCmd : AllianceCmd<long, DateTime?>
    {
        private readonly long _allianceId;

        public AllianceRelationshipTerminateCmd(long allianceId)
        {
            _allianceId = allianceId;
            Init("Alliance.TerminateRelationship", allianceId);
        }

        protected override void OnOkPartial(DateTime? output)
        {
            using (var user = AppModel.EditUser())
            {
                var knownAlliance = user.Alliance.KnownAlliances[_allianceId];
                // A date means the termination is scheduled: it is recorded with the user's own
                // alliance as the terminator.
                if (output != null)
                {
                    knownAlliance.TerminatingState = new KnownAllianceStateTerminating
                    {
                        TerminationDate = output.Value,
                        TerminatorAllianceId = user.Alliance.Id
                    };
                }
                else
                {
                    // With no date, a termination begun by the other alliance is marked Confirmed.
                    // A termination begun by this alliance, or no terminating state at all,
                    // removes the known alliance entirely.
                    if (knownAlliance.TerminatingState != null &&
                        knownAlliance.TerminatingState.TerminatorAllianceId != user.Alliance.Id)
                    {
                        knownAlliance.TerminatingState.Confirmed = true;
                    }
                    else
                    {
                        user.Alliance.KnownAlliances.RemoveKnownAlliance(_allianceId);
                    }
                }
            }
        }
    }
}
