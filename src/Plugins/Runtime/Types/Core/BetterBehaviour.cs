using UnityEngine;

namespace Assets.Plugins.Runtime.Types.Core
{
    /// <summary>
    /// Base of the behaviours that take the plug-in's serialisation; here a plain behaviour.
    /// </summary>
    public abstract class BetterBehaviour : MonoBehaviour
    {
    }
}
