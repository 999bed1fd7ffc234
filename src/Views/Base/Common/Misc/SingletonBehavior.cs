/*
 * Generic base that keeps one live instance per TBehaviour in the static Instance. Awake destroys
 * the game object of any later copy and mutes that copy's Start, Update and OnDestroy hooks.
 * Subclasses override the On* hooks rather than the Unity messages.
 */
using System;
using UnityEngine;

namespace Assets.Views.Base.Common.Misc
{
    public class SingletonBehavior<TBehaviour> : MonoBehaviour where TBehaviour : MonoBehaviour
    {
        protected bool SelfDestroying { get; private set; }
        public static TBehaviour Instance { get; private set; }

        protected virtual void OnAwaking() { }
        protected virtual void OnStarting() { }
        protected virtual void OnUpdating() { }
        protected virtual void OnDestroying() { }

        /// <summary>
        /// Never set here, so it is false unless a subclass overrides it, which keeps the singleton
        /// across scene loads.
        /// </summary>
        protected virtual bool DestroyOnLoad { get; private set; }


        protected void Awake()
        {
            if (Instance)
            {
                SelfDestroying = true;
                Destroy(gameObject);
                return;
            }
            else
                if (!DestroyOnLoad)
                    DontDestroyOnLoad(gameObject);

            Instance = this as TBehaviour;

            // Thrown when this component is not itself a TBehaviour.
            if (Instance == null)
                throw new InvalidOperationException("SingletonBehavior: Wrong template argument: " + typeof(TBehaviour));

            OnAwaking();
        }

        protected void Start()
        {
            if (!SelfDestroying)
                OnStarting();
        }

        protected void Update()
        {
            if (!SelfDestroying)
                OnUpdating();
        }

        protected void OnDestroy()
        {
            if (SelfDestroying)
                return;

            OnDestroying();
            Instance = null;
        }
    }
}
