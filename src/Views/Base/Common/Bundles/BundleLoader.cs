using UnityEngine;

namespace Assets.Views.Base.Common.Bundles
{
    /// <summary>
    /// Puts the bundle game object named BundleObjectName under Target (this object when unset),
    /// at once when the bundle is loaded, else when it arrives.
    /// </summary>
    public class BundleLoader : MonoBehaviour
    {
        public string BundleObjectName;
        public GameObject Target;

        private GameObject _instance;

        public void LoadOnDemand()
        {
            if (_instance != null || string.IsNullOrEmpty(BundleObjectName) || AppView.Bundles == null)
            {
                return;
            }

            var objectName = BundleObjectName;
            var prefab = AppView.Bundles.GetOrWaitGameObject(objectName, false, loaded => OnLoaded(objectName, loaded));
            if (prefab != null)
            {
                OnLoaded(objectName, prefab);
            }
        }

        /// <summary>
        /// Replaces the shown object by the one of the given name; the same name changes nothing.
        /// </summary>
        public void ApplyAsset(string bundleObjectName)
        {
            if (bundleObjectName == BundleObjectName)
            {
                return;
            }

            if (_instance != null)
            {
                Destroy(_instance);
                _instance = null;
            }

            BundleObjectName = bundleObjectName;
            LoadOnDemand();
        }

        /// <summary>
        /// An object that arrives after the name changed, or after this loader was destroyed, is
        /// not shown.
        /// </summary>
        private void OnLoaded(string objectName, GameObject prefab)
        {
            if (this == null || prefab == null || objectName != BundleObjectName || _instance != null)
            {
                return;
            }

            _instance = NGUITools.AddChild(Target != null ? Target : gameObject, prefab);
        }
    }
}
