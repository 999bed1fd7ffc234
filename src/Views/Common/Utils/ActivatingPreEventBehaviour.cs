using UnityEngine;

namespace Assets.Views.Common.Utils
{
    /// <summary>
    /// Behaviour told just before its object is switched on or off through SetActiveWithPreEvent,
    /// while it can still act on its current state.
    /// </summary>
    public abstract class ActivatingPreEventBehaviour : MonoBehaviour, IActivatingPreEvent
    {
        void IActivatingPreEvent.OnPreEnable()
        {
            OnPreEnabling();
        }

        void IActivatingPreEvent.OnPreDisable()
        {
            OnPreDisabling();
        }

        protected virtual void OnPreEnabling() {}

        protected virtual void OnPreDisabling() {}
    }
}
