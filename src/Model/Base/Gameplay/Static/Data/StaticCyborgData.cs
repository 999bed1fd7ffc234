/*
 * Holds three cyborg limits read from JSON: daily creations, daily creations for other users, and
 * an overall limit.
 */
using System;
using Json;

namespace Assets.Model.Base.Gameplay.Static.Data
{
    public class StaticCyborgData 
    {
        [Json("c")] public Int32 CyborgsCreatedDailyLimit;
        [Json("f")] public Int32 CyborgsCreatedForOtherUsersDailyLimit;
        [Json("l")] public Int32 CyborgsLimit;
    }
}
