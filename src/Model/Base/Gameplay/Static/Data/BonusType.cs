/*
 * Holds one bonus definition read from JSON: an integer id and the resources it rewards.
 */
using Assets.Model.Base.Gameplay.Common;
using Json;

namespace Assets.Model.Base.Gameplay.Static.Data
{
    public class BonusType 
    {
        [Json("i")] public int Id;
		[Json("r")] public Resources Reward;
    }
}
