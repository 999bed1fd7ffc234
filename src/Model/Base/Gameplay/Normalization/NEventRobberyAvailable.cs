/*
 * When its time comes, increments the user's robbery counter, passing the event's Time and two
 * false flags, then enqueues the counter-changed event.
 */
using System;

namespace Assets.Model.Base.Gameplay.Normalization
{
    public class NEventRobberyAvailable : NEvent
    {
        public NEventRobberyAvailable(DateTime value)
            : base(value)
        {
        }

        protected override void PostProcess(UserEditContext user, DateTime fromTime)
        {
            user.Units.IncRobberyCounter(Time, false, false);
            user.Units.OnRobberyCounterChanged.Enqueue();
        }
    }
}
