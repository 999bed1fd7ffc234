/*
 * Activates a list of GameObjects a set number of frames or whole seconds after this component is
 * enabled. It can also deactivate them again on disable.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Views.Controls
{
    public class PostponedEnablerControl : MonoBehaviour
    {
        public List<GameObject> Targets;
        public PostponeType Type;
        public int Amount;
        public bool AutoDisable;

        protected void OnEnable()
        {
            if (Targets == null || Targets.Count == 0)
                return;

            StartCoroutine(DelayedEnabler());
        }

        private IEnumerator<object> DelayedEnabler()
        {
            // With Frames, an Amount of 0 or less skips the wait, so the targets switch on within
            // OnEnable itself.
            if (Type == PostponeType.Frames)
            {
                int frames = Amount;
                while (frames > 0)
                {
                    yield return null;
                    --frames;
                }
            }
            else
            {
                // If the GameObject is deactivated before the wait ends, Unity stops the coroutine
                // and the targets stay off.
                yield return new WaitForSeconds(Amount);
            }

            foreach (var target in Targets)
            {
                if(target != null)
                    target.SetActive(true);
            }
        }

        protected void OnDisable()
        {
            if (!AutoDisable || Targets == null || Targets.Count == 0)
                return;

            foreach (var target in Targets)
            {
                if (target != null)
                    target.SetActive(false);
            }
        }

        public enum PostponeType
        {
            Frames,
            Seconds
        }
    }
}
