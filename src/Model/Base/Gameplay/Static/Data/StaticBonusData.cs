/*
 * Wraps the list of bonus definitions read from JSON.
 */
using Assets.Model.Base.Gameplay.Common;
using Json;
using System.Collections.Generic;

namespace Assets.Model.Base.Gameplay.Static.Data
{
    public class StaticBonusData
    {
        [Json("t")] public List<BonusType> BonusTypes;
    }
}
