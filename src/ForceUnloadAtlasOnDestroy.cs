/*
 * On destruction, unloads the texture of this object's UISprite atlas.
 */
using UnityEngine;

public class ForceUnloadAtlasOnDestroy : MonoBehaviour {

    void OnDestroy()
    {
        var sprite = GetComponent<UISprite>();
        Resources.UnloadAsset(sprite.atlas.texture);
    }
}
