/*
 * Loads the user's own locations by grouping the ids per segment through LocationNotes, then
 * running one GetOwnLocationsFromSegmentCmd per segment. Results are collected into a shared list
 * under a lock. When the last segment command finishes, the locations are written into the edited
 * user. Then, if any antigen transfer history refers to tower ids unknown to LocationNotes, a
 * notes request runs before the final ok or error is reported. The first fault seen from any
 * sub-command decides the outcome.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Model.Base.Gameplay.Locations.Notes;
using Assets.Model.Base.Network.GameServer;
using Assets.Model.Base.Network.HttpServer;
using Json;

namespace Assets.Model.Base.Gameplay.Locations {
    public class GetOwnLocationsCmd : WrapperCmd {
        readonly List<long> _ids;
        int _executing;
        int _activeSegmentCommands;

        public GetOwnLocationsCmd(IEnumerable<long> ids) : base("GetOwnLocationsCmd") {
            if(ids == null) throw new ArgumentNullException("ids");
            _ids = ids as List<long> ?? new List<long>(ids);
        }

        public override void Execute() {
            // Each instance can execute only once. A second call throws.
            if(System.Threading.Interlocked.CompareExchange(ref _executing, 1, 0) != 0)
                throw new InvalidOperationException(string.Empty);
            var locations = new List<Location>();
            Notifier.OnStarting();
            // With no ids, it reports ok and finishes at once without any request.
            if(_ids.Count == 0) {
                Notifier.OnOk();
                Notifier.OnFinished();
                return;
            }
            var segments = AppModel.LocationNotes.GetLocationIdsBySegment(_ids);
            var segmentCommands = new List<IHttpCmd>();
            foreach(var segment in segments.Keys) {
                var cmd = new GetOwnLocationsFromSegmentCmd(segments[segment], segment)
                    .SwitchNotifierToSyncMode()
                    .IfOk((cmd2) => {
                        var output = ((GetOwnLocationsFromSegmentCmd)cmd2).Response.Dto;
                        lock(locations)
                            locations.AddRange(output.Locations);
                    })
                    .IfError((cmd2) => {
                        lock(locations) {
                            // Only the first fault is kept. Later errors leave it unchanged.
                            if(FaultDto == null)
                                FaultDto = cmd2.Response.FaultDto;
                        }
                    })
                    .IfFinished((cmd2) => {
                        // Only the callback that brings the counter to zero continues, so the
                        // merge runs once after every segment is done.
                        if(System.Threading.Interlocked.Decrement(ref _activeSegmentCommands) != 0)
                            return;
                        using(var user = AppModel.EditUser())
                            user.Locations.UpdateLocations(locations);
                        // When a notes request was started, its finish callback calls
                        // FinishCommand instead.
                        if(TryGetNotes(locations))
                            return;
                        FinishCommand();
                    });
                segmentCommands.Add(cmd);
            }
            // The counter is set before any command runs, so an early finish cannot reach zero too
            // soon.
            _activeSegmentCommands = segmentCommands.Count;
            foreach(var command in segmentCommands) {
                command.Execute();
            }
        }

        bool TryGetNotes(List<Location> locations) {
            var ids = GetUnknownLocationIds(locations);
            if(ids == null || ids.Count == 0)
                return false;
            new GetLocationNotesCmd(ids)
                .IfError((cmd2) => {
                    if(FaultDto == null)
                        FaultDto = cmd2.Response.FaultDto;
                })
                .IfFinished((cmd2) => FinishCommand())
                .Execute();
            return true;
        }

        public List<long> GetUnknownLocationIds(List<Location> locations) {
            // The HashSet removes duplicates when the same tower is both a source and a target.
            var result = new HashSet<long>();
            foreach(var location in locations) {
                if(location.GameData.TowerData == null)
                    continue;
                var history = location.GameData.TowerData.AntigenTransferHistory;
                if(history == null)
                    continue;
                foreach(var transfer in history) {
                    AddLocationNote(result, transfer.SourceTowerId);
                    AddLocationNote(result, transfer.TargetTowerId);
                }
            }
            // Returns null instead of an empty list. TryGetNotes treats both the same way.
            return result.Count == 0 ? null : result.ToList();
        }

        public void AddLocationNote(HashSet<long> ids, long id) {
            if(!AppModel.LocationNotes.Contains(id))
                ids.Add(id);
        }

        void FinishCommand() {
            if(FaultDto == null)
                Notifier.OnOk();
            else
                Notifier.OnError();
            Notifier.OnFinished();
        }
    }
}
