/*
 * Sets integer Animator parameters to random values, and when told that a state has started, plays
 * the linked states on other Animators. A RandomValue with no factors draws uniformly from
 * MinValue up to but not including MaxValue. A RandomValue with factors picks an index weighted by
 * them. Each PlayAnother entry links a state name to a target Animator and a target state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Views.Controls
{
    public class AnimationRandomController : MonoBehaviour
    {
        public Animator Animator;

        [Serializable]
        public class RandomValue
        {
            public string Name;
            public int MinValue;
            public int MaxValue;
            public int CurrentValue;
            public int[] RandomFactors;
        }

        [Serializable]
        public class PlayAnotherState
        {
            public string PlayAfter;
            public Animator Target;
            public string TargetState;
        }

        public List<PlayAnotherState> PlayAnother;
        public List<RandomValue> RandomValues;

        [ContextMenu("Apply Random Values")]
        public void ApplyRandom()
        {
            if (Animator == null || RandomValues == null || RandomValues.Count == 0)
                return;

            foreach (var randomValue in RandomValues)
            {
                if (randomValue.RandomFactors != null && randomValue.RandomFactors.Length > 0)
                    ApplyRandomFactor(randomValue);
                else
                {
                    // Integer Random.Range excludes MaxValue, so Min 0 and Max 3 gives 0, 1 or 2.
                    randomValue.CurrentValue = UnityEngine.Random.Range(randomValue.MinValue, randomValue.MaxValue);
                    Animator.SetInteger(randomValue.Name, randomValue.CurrentValue);
                }
            }
        }

        /// <summary>
        /// Only the first MaxValue factors count, and MinValue is not used. Each index is chosen
        /// with a chance proportional to its factor. For factors {1, 3} the sum is 4: a draw of 0
        /// gives index 0, and draws of 1 to 3 give index 1.
        /// </summary>
        protected void ApplyRandomFactor(RandomValue randomValue)
        {
            var sum = 0;
            for (int i = 0; i < randomValue.RandomFactors.Length && i < randomValue.MaxValue; i++)
                sum += randomValue.RandomFactors[i];

            var random = UnityEngine.Random.Range(0, sum);

            var cSum = 0;
            for (int i = 0; i < randomValue.RandomFactors.Length && i < randomValue.MaxValue; i++)
            {
                cSum += randomValue.RandomFactors[i];
                if (cSum > random)
                {
                    randomValue.CurrentValue = i;
                    Animator.SetInteger(randomValue.Name, randomValue.CurrentValue);
                    break;
                }
            }
        }

        /// <summary>
        /// Plays every entry whose PlayAfter equals the name. An entry with no target or no target
        /// state is logged and stops the entries after it.
        /// </summary>
        protected void AnimationStateStarted(string stateName)
        {
            if (Animator == null || PlayAnother == null || PlayAnother.Count == 0)
                return;

            var list = PlayAnother.FindAll(pa => pa.PlayAfter == stateName);
            if (list.Count == 0)
            {
                Debug.LogError("Cannot find 'PlayAnother' transition for state " + stateName, gameObject);
            }
            else
            {
                foreach(var pa in list)
                {
                    if (pa.Target == null || string.IsNullOrEmpty(pa.TargetState))
                    {
                        Debug.LogError("'PlayAnother' item set incorrect, name = " + pa.PlayAfter, gameObject);
                        break;
                    }

                    pa.Target.Play(pa.TargetState);
                }
            }
        }
    }
}
