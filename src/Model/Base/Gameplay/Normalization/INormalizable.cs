/*
 * Lets an object hand back its next INEvent for a user, given a time.
 */
using System;

namespace Assets.Model.Base.Gameplay.Normalization {
    public interface INormalizable {
        INEvent GetNextEvent(UserEditContext user, DateTime time);
    }
}
