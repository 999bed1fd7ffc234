/*
 * Saves and restores the layer-0 state of each listed Animator, so an animation resumes at the
 * same state and normalized time after the object is disabled and re-enabled, or after Pause and
 * then Play. States are saved into a dictionary keyed by animator just before disabling and by
 * Pause. They are replayed and cleared on enable and by Play.
 */
using System.Collections.Generic;
using Assets.Views.Common.Utils;
using UnityEngine;

namespace Assets.Views.Common.Animations
{
    public class AnimationPause : ActivatingPreEventBehaviour
    {
        public Animator[] Animators;

        private struct AnimPauseState
        {
            public int Hash;
            public float NormalizedTime;
        }

        private readonly Dictionary<Animator, AnimPauseState> _currentPausedStates =
            new Dictionary<Animator, AnimPauseState>();

        protected virtual void OnEnable()
        {
            RestoreAnimState();
        }

        protected override void OnPreDisabling()
        {
            SaveAnimState();
        }

        [ContextMenu("Pause")]
        public void Pause()
        {
            // The state is read before the animators are disabled.
            SaveAnimState();

            foreach (var animator in Animators)
                animator.enabled = false;
        }

        /// <summary>
        /// Overwrites any state already held for an animator, so only the latest save is kept;
        /// destroyed animators are skipped.
        /// </summary>
        public virtual void SaveAnimState()
        {
            foreach (var animator in Animators)
            {
                if (!animator)
                    continue;

                var state = animator.GetCurrentAnimatorStateInfo(0);
                if (_currentPausedStates.ContainsKey(animator))
                {
                     _currentPausedStates[animator] = new AnimPauseState
                    {
                        Hash = state.fullPathHash,
                        NormalizedTime = state.normalizedTime,
                    };
                }
                else
                {
                    _currentPausedStates.Add(animator, new AnimPauseState
                    {
                        Hash = state.fullPathHash,
                        NormalizedTime = state.normalizedTime,
                    });
                }
            }
        }

        [ContextMenu("Play")]
        public void Play()
        {
            foreach (var animator in Animators)
            {
                animator.enabled = true;
            }

            RestoreAnimState();
        }

        /// <summary>
        /// The dictionary is cleared after replay, so a second restore with no save in between does
        /// nothing.
        /// </summary>
        public virtual void RestoreAnimState()
        {
            foreach (var pair in _currentPausedStates)
            {
                if (pair.Key)
                    pair.Key.Play(pair.Value.Hash, 0, pair.Value.NormalizedTime);
            }
            _currentPausedStates.Clear();
        }
    }
}
