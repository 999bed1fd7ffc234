/*
 * Passes a layer's on/off state to each IGentlyDisabler found under this transform, inactive
 * objects included, and records the last state in Active, which starts as true.
 */
using UnityEngine;
using Debug = UnityEngine.Debug;

using Assets.ViewModel.Base.Common.Navigation;

namespace Assets.Views.Controls.MainScene.Navigation
{
    /// <summary>
    /// if state is false - disable internal layers, else - enable
    /// </summary>
    public class LayerGentlyDisabler : MonoBehaviour, ILayerStateHandler
    {
        public int MaxSearchDepth = -1;

        public bool Active
        {
            get; private set;
        }

        public LayerGentlyDisabler()
        {
            Active = true;
        }

        public void ApplyLayerState(bool state)
        {
            var disablers = transform.GetComponentsInChildren(typeof(IGentlyDisabler), true);
            foreach (var o in disablers)
            {
                var disabler = o as IGentlyDisabler;
                // The Equals(null) test skips Unity components that have been destroyed but are
                // still referenced, since those compare equal to null.
                if (disabler == null || disabler.Equals(null))
                    continue;
                if (state)
                    disabler.EnableGently();
                else
                    disabler.DisableGently();
            }
            Active = state;
        }
    }
}
