using UnityEngine;

namespace Assets.Views.Common
{
    public class PlatformComponentChooser : MonoBehaviour
    {
        public Component IosComponent;
        public Component AndroidComponent;
        public Component EditorComponent;

        protected void Start()
        {
            // Only the iOS component is removed; Android and editor components stay.
            if (IosComponent)
                Destroy(IosComponent); // That's adhoc. Currently we have no other platforms except Android

        }

    }
}
