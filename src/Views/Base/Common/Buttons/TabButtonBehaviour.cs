/*
 * Relays the object's OnClick message to the Click delegate when one is assigned.
 */
namespace Assets.Views.Base.Common.Buttons
{
    using UnityEngine;

    public class TabButtonBehaviour : MonoBehaviour {
        public System.Action Click;

        void OnClick()
        {
            if (Click != null)
                Click();
        }
    }
}
