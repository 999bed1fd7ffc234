/*
 * Drives Unity Animators from state values. The base class plays a named state or sets a bool
 * parameter on every live animator in Animators; it skips null or destroyed animators and ignores
 * empty names. The generic subclass maps values of T to names through serialized StateKey arrays.
 * Its integer entry point waits one frame in a coroutine before it converts and applies the value.
 */
using System;
using System.Collections;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Assets.Views.Common.Animations
{
    public class AnimationStateSetter : AnimationPause
    {
        protected virtual void SetState(string stateName)
        {
            if (string.IsNullOrEmpty(stateName))
            {
                return;
            }
            foreach (Animator animator in Animators)
            {
                if (animator)
                {
                    animator.Play(stateName);
                }
            }
        }

        protected virtual void SetStateParameter(string parameterName, bool paramValue)
        {
            if (string.IsNullOrEmpty(parameterName))
            {
                return;
            }
            foreach (Animator animator in Animators)
            {
                if (animator)
                {
                    animator.SetBool(parameterName, paramValue);
                }
            }
        }
    }

    [Serializable]
    public class StateKey<T>
    {
        public T State;
        public string Name;
    }

    public class AnimationStateSetter<T, TStateKey> : AnimationStateSetter, IStateSetter where TStateKey : StateKey<T>
    {
        public TStateKey[] AvailableStates;
        public TStateKey[] AvailableStateParams;

        /// <summary>
        /// Coroutines cannot start on an inactive GameObject, so calls made while the object is
        /// inactive are dropped rather than queued.
        /// </summary>
        public void SetState(int state)
        {
            if (gameObject.activeSelf && gameObject.activeInHierarchy)
            {
                StartCoroutine(StartAnimation(state));
            }
        }

        private IEnumerator StartAnimation(int state)
        {
            yield return null;

            // T must be an enum type for these calls; an integer with no matching member is logged
            // and ignored.
            if (Enum.IsDefined(typeof(T), state))
            {
                T enumState = (T)Enum.ToObject(typeof(T), state);
                SetStateInner(enumState);
            }
            else
            {
                Debug.LogError("Enum not defined!");
            }
        }

        /// <summary>
        /// Plays the name of the first key whose State equals the value; when no key matches,
        /// nothing plays.
        /// </summary>
        public virtual void SetStateInner(T state)
        {
            foreach (TStateKey stateKey in AvailableStates)
            {
                if (stateKey.State.Equals(state))
                {
                    SetState(stateKey.Name);
                    return;
                }
            }

        }

        /// <summary>
        /// Sets every parameter key: true for keys matching state and false for the rest. For
        /// example, keys Idle and Run with state Run give Idle false and Run true.
        /// </summary>
        public virtual void SetStateDeferred(T state)
        {
            foreach (TStateKey stateKey in AvailableStateParams)
            {
                SetStateParameter(stateKey.Name, stateKey.State.Equals(state));
            }

        }
    }
}
