using UnityEngine;

namespace Assets.Views.Common.Utils
{
    /// <summary>
    /// Behaviour whose start can come from the engine or, right after it is instantiated, from
    /// InstantiateInitController; OnStarting runs once either way.
    /// </summary>
    public abstract class InstantiateInitBehaviour : MonoBehaviour, IInstantiateInitable
    {
        void IInstantiateInitable.InstantiateInit()
        {
            Start();
        }

        protected bool IsStarted { get; private set; }

        protected void OnEnable()
        {
            InstantiateInitController.AddToInit(this);
            OnEnabling();
        }

        protected void Start()
        {
            if (IsStarted)
            {
                return;
            }
            IsStarted = true;
            OnStarting();
        }

        protected virtual void OnEnabling() {}

        protected virtual void OnStarting() {}
    }
}
