/*
 * Plain data class whose single DateTime field is serialized under JSON key "d".
 */
using System;
using Json;

namespace Assets.Model.Base.Gameplay.Units.States
{
    public class UnitStatePendingDepartureBack
    {
            [JsonAttribute("d")] public DateTime DesiredDepartureTime;
    }
}
