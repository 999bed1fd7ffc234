/*
 * Delayed action that enables the assigned component, or disables it when Disable is set.
 */
using UnityEngine;

namespace Assets.Views.Controls
{
    public class DelayedComponentActivator : DelayedAction
    {
        public MonoBehaviour Component;
        public bool Disable;

        public override void Action()
        {
            Component.enabled = !Disable;
        }
    }
}
