/*
 * Maps a bundle asset kind to the Unity type used to load it. Atlas maps to GameObject like a
 * plain GameObject entry, and any unlisted kind yields null, so callers must handle a null Type.
 */
using System;
using UnityEngine;
using static Assets.Model.Base.Gameplay.Login.Bundles.Bundle;
using Object = UnityEngine.Object;

namespace Assets.Views.Base.Common.Bundles
{
    public static class AssetBundleExtensions
    {
        public static Type ToType(this Asset.Types type)
        {
            switch (type)
            {
                case Asset.Types.Texture:
                    return typeof (Texture);
                case Asset.Types.GameObject:
                    return typeof (GameObject);
                case Asset.Types.Atlas:
                    return typeof (GameObject); //UI Atlas Bundle is a GameObject with UIAtlas component.
                default:
                    return null;
            }
        }
    }
}
