/*
 * Describes which troops a filter applies to, by troop kind, numeric troop type and troop group,
 * each read from its own short JSON key.
 */
using System.Collections.Generic;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;
using Json;

namespace Assets.Model.Base.Gameplay.Static.Data
{
    public class TroopsFilter
    {
        [JsonAttribute("i")] public int Id;
        [JsonAttribute("k")] public List<TroopsKindId> AffectedTroopsKinds;
        [JsonAttribute("t")] public List<int> AffectedTroopsTypes;
        [JsonAttribute("g")] public List<TroopsGroupId> AffectedTroopsGroups;
    }
}
