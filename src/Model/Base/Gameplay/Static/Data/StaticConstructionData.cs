/*
 * Holds construction settings read from JSON: extra worker prices and per-caravan capacity and
 * quantity limits. From these it derives total caravan capacity, the worker cap and the next
 * worker's price.
 */
using System;
using Json;
using Assets.Model.Base.Gameplay.Common;

namespace Assets.Model.Base.Gameplay.Static.Data
{
    public class StaticConstructionData
    {
        [Json("p")] public Resources[] ExtraWorkerPrices;
	    [Json(".c")] public Int32 MaxCaravanCapacity;
	    [Json(".q")] public Int32 MaxCaravanQuantity;

        public Int32 MaxCaravansCapacity
        {
            // Capacity 50 and quantity 4 give 200.
            get { return this.MaxCaravanCapacity * this.MaxCaravanQuantity; }
        }

        /// <summary>
        /// The count is one more than the priced extras, so three prices give four.
        /// </summary>
        public Int32 GetWorkerMaxCount()
        {
            return this.ExtraWorkerPrices.Length + 1;
        }

        public Resources GetWorkerNextPrice(Int32 currentWorkersCount)
        {
            // The index is the current count minus one, so one worker reads ExtraWorkerPrices[0].
            // A count above the array length returns null, and a count below one throws
            // IndexOutOfRangeException.
            return currentWorkersCount > this.ExtraWorkerPrices.Length ? null : this.ExtraWorkerPrices[currentWorkersCount - 1];
        }
    }
}
