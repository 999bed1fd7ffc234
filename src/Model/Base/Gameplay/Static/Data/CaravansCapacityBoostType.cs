/*
 * Describes a caravan capacity boost read from JSON: its type id, resource price, a period and a
 * boost value.
 */
using Json;
using Assets.Model.Base.Common.Localization;

namespace Assets.Model.Base.Gameplay.Static.Data
{
    public class CaravansCapacityBoostType
    {
        [Json("i")] public CaravansCapacityBoostTypeId TypeId;
		[Json("r")] public Common.Resources Price;
		[Json("p")] public double Period;
		[Json("b")] public int BoostValue;
    }
}
