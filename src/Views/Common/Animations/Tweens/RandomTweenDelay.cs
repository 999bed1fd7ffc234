using System;
using UnityEngine;

namespace Assets.Views.Common.Animations.Tweens
{
    [AddComponentMenu("Braredex/Binding/Random Tween Delay")]
    [Serializable]
    public class RandomTweenDelay : MonoBehaviour
    {
        public float MaxDelay = 1.0f;

        protected void OnEnable()
        {
            var tweeners = GetComponents<UITweener>();
            if (tweeners != null)
            {
                foreach (var tweener in tweeners)
                {
                    // Each tweener gets its own random start delay between 0 and MaxDelay every
                    // time the object is enabled, so copies fall out of step.
                    tweener.delay = UnityEngine.Random.Range(0, MaxDelay);
                }
            }
        }
    }
}
