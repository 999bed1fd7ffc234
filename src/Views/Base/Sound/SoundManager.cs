using UnityEngine;

namespace Assets.Views.Base.Sound
{
    /// <summary>
    /// The sound player of the sound layer, found there by the layer manager.
    /// </summary>
    public class SoundManager : MonoBehaviour
    {
    }
}
