/*
 * Reports whether a user's entity effects still need normalization, through one lazily created
 * shared instance, and yields a timed effects-changed event when they do.
 */
using Assets.Model.Base.Gameplay.Normalization;
using System;

namespace Assets.Model.Base.Gameplay.EntityEffects
{
    public class EntityEffectsNormalizer : INormalizable
    {
        private static readonly object SyncObj = new object();

        static EntityEffectsNormalizer _instance;

        public static EntityEffectsNormalizer Instance
        {
            get { 
                // The first unlocked check skips the lock once the instance exists, and the second
                // check inside the lock stops two racing threads from both creating one.
                if (_instance == null)
                {
                    lock (SyncObj)
                    {
                        if (_instance == null) {
                            _instance = new EntityEffectsNormalizer();
                        }
                    }
                }
                return _instance;
            }
        }

        public INEvent GetNextEvent(UserEditContext user, DateTime time)
        {
            // A null result means there is nothing to normalize at this time.
            return user.EntityEffects.NeedsNormalization ? new NEventEffectsChanged(time) : null;
        }
    }
}
