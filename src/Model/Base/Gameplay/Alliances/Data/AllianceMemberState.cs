/*
 * Holds one alliance member state entry (date, state id and comment) under short JSON keys.
 */
using System;
using Json;

namespace Assets.Model.Base.Gameplay.Alliances.Data
{
    public class AllianceMemberState
    {
        [JsonAttribute("d")] public DateTime Date;

        [JsonAttribute("s")] public AllianceMemberStateId StateId;

        [JsonAttribute("c")] public string StateComment;
    }
}
