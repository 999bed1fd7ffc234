/*
 * A timed event that applies itself to a UserEditContext from a given date.
 */
using System;

namespace Assets.Model.Base.Gameplay.Normalization {
    public interface INEvent {
        DateTime Time { get; }
        void Process(UserEditContext user, DateTime fromDate);
    }
}
