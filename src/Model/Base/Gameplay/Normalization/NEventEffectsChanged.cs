/*
 * Marks a moment when entity effects change. It implements INEvent directly instead of deriving
 * from NEvent, so only acceleration is recalculated and effects are marked normalized.
 */
using System;

namespace Assets.Model.Base.Gameplay.Normalization
{
    public class NEventEffectsChanged : INEvent
    {
        public DateTime Time { get; private set; }

        public NEventEffectsChanged(DateTime time)
        {
            Time = time;
        }

        public void Process(UserEditContext user, DateTime fromDate)
        {
            // Uses user.Normalization.Time, which ProcessEvent has already moved to this event's
            // Time, rather than the fromDate argument.
            user.ConstructionData.UpdateAcceleration(user, user.Normalization.Time, false);
            user.EntityEffects.SetNormalized();
        }
    }
}
