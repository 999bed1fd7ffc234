/*
 * When its time comes, gives the user one more missile strike by incrementing the counter and
 * enqueueing the counter-changed event.
 */
using System;

namespace Assets.Model.Base.Gameplay.Normalization
{
    public class NEventMissileStrikeAvailable : NEvent
    {
        public NEventMissileStrikeAvailable(DateTime value)
            : base(value)
        {
        }

        protected override void PostProcess(UserEditContext user, DateTime fromTime)
        {
            user.Units.IncMissileStrikeCounter();
            user.Units.OnMissileStrikeCounterChanged.Enqueue();
        }
    }
}
