/*
 * Delayed action that sets each target GameObject active, or inactive when Disable is set.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Views.Controls
{
    public class DelayedActivator : DelayedAction
    {
        public List<GameObject> Targets;
        public bool Disable;

        public override void Action()
        {
            if (Targets == null)
            {
                return;
            }

            // Unity's bool conversion skips null and destroyed objects.
            var activatedTarget = Targets.Where(o => o);
            foreach (var target in activatedTarget)
            {
                target.SetActive(!Disable);
            }

        }
    }
}
