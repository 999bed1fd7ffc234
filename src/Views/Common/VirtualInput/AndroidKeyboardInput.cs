using UnityEngine;

namespace Assets.Views.Common.VirtualInput
{
    /// <summary>
    /// A text field typed on the device's own keyboard; Text holds what it shows.
    /// </summary>
    public class AndroidKeyboardInput : MonoBehaviour
    {
        public string Text;
    }
}
