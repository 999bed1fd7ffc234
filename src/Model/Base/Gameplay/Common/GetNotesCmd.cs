/*
 * Requests notes for the given users, alliances and locations, and on a successful reply hands
 * each returned list to the matching AppModel note store. Input carries the three id lists plus
 * three inclusion flags; Output holds the three note lists in the same key layout.
 */
using System.Collections.Generic;
using Assets.Model.Base.Gameplay.Alliances.Notes;
using Assets.Model.Base.Gameplay.Locations.Notes;
using Assets.Model.Base.Gameplay.Users.Notes;
using Assets.Model.Base.Network.GameServer;
using Json;

namespace Assets.Model.Base.Gameplay.Common
{
    public class GetNotesCmd : GameCmd<GetNotesCmd.Input, GetNotesCmd.Output>
    {
        /// <summary>
        /// All three flags default to true; the id lists go into the request as passed, without
        /// copying or filtering.
        /// </summary>
        public GetNotesCmd(List<long> userIds, List<long> alliancesIds, List<long> locationIds, bool withOccupatns = true, bool withAllianceOwners = true, bool withAllMatchingAlliances = true)
        {
            this.Init("UserNoteManager.GetNotes", new Input { UserIds = userIds, AllianceIds = alliancesIds, LocationIds = locationIds, WithAllMatchingAlliances = withAllMatchingAlliances, WithAllianceOwners = withAllianceOwners, WithOccupants = withOccupatns });
        }

        /// <summary>
        /// Each returned list goes to its own store, and the three updates do not depend on one
        /// another.
        /// </summary>
        protected override void OnOk(Output result)
        {
            AppModel.UserNotes.Update(result.UserNotes);
            AppModel.AllianceNotes.Update(result.AllianceNotes);
            AppModel.LocationNotes.Update(result.LocationNotes);
        }

        /// <summary>
        /// The JSON keys are the wire names: renaming a field leaves the request format unchanged,
        /// but changing a key alters it.
        /// </summary>
        public class Input
        {
            [Json("u")]
            public List<long> UserIds;

            [Json("a")]
            public List<long> AllianceIds;

            [Json("l")]
            public List<long> LocationIds;

            [Json("o")]
            public bool WithOccupants;

            [Json("w")]
            public bool WithAllianceOwners;

            [Json("m")]
            public bool WithAllMatchingAlliances;
        }

        public class Output
        {
            [Json("u")]
            public List<UserNote> UserNotes;

            [Json("a")]
            public List<AllianceNote> AllianceNotes;

            [Json("l")]
            public List<LocationNote> LocationNotes;
        }
    }
}
