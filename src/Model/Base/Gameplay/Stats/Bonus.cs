/*
 * Stores one granted bonus as serialized data: its bonus type id, the grant date and the resource
 * reward.
 */
using System;
using Assets.Model.Base.Gameplay.Common;
using Json;

namespace Assets.Model.Base.Gameplay.Stats
{
    public class Bonus
    {
        [JsonAttribute("i")] public int BonusTypeId;
        [JsonAttribute("d")] public DateTime Date;
        [JsonAttribute("r")] public Resources Reward;
    }
}
