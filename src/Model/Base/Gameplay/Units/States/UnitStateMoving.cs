using System;
using Json;

namespace Assets.Model.Base.Gameplay.Units.States
{
    /// <summary>
    /// A unit on its way, forward to the target or back home.
    /// </summary>
    public class UnitStateMoving
    {
        [JsonAttribute("d")] public DateTime DepartureTime;

        [JsonAttribute("a")] public DateTime ArrivalTime;

        [JsonAttribute("t")] public TimeSpan OriginalTravelTime;

        /// <summary>
        /// Troops coming home go straight into the bunker.
        /// </summary>
        [JsonAttribute("h")] public bool HideInBunker;

        /// <summary>
        /// Set while a cancel request for this movement is in progress.
        /// </summary>
        [JsonAttribute("c")] public bool Canceling;

        public override int GetHashCode()
        {
            unchecked
            {
                int result = DepartureTime.GetHashCode();
                result = (result * 397) ^ ArrivalTime.GetHashCode();
                result = (result * 397) ^ OriginalTravelTime.GetHashCode();
                result = (result * 397) ^ HideInBunker.GetHashCode();
                result = (result * 397) ^ Canceling.GetHashCode();
                return result;
            }
        }
    }
}
