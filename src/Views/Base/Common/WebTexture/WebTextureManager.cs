using UnityEngine;

namespace Assets.Views.Base.Common.WebTexture
{
    /// <summary>
    /// The component of the app view that keeps the textures loaded from the web.
    /// </summary>
    public class WebTextureManager : MonoBehaviour
    {
    }
}
