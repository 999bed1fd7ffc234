// Stand-in for the NGUI interface kit: UIAtlas, a texture holding many named sprites; an atlas
// can hand everything over to a replacement atlas.
using System.Collections.Generic;
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
    private List<UISpriteData> mSprites = new List<UISpriteData>();

    private UIAtlas mReplacement;

    private Material mMaterial;

    /// <summary>
    /// When set, this atlas answers with the replacement's sprites.
    /// </summary>
    public UIAtlas replacement
    {
        get { return mReplacement; }
        set { mReplacement = value; }
    }

    public Material spriteMaterial
    {
        get { return mReplacement != null ? mReplacement.spriteMaterial : mMaterial; }
        set
        {
            if (mReplacement != null)
            {
                mReplacement.spriteMaterial = value;
            }
            else
            {
                mMaterial = value;
            }
        }
    }

    /// <summary>
    /// The texture of the sprite material.
    /// </summary>
    public Texture texture
    {
        get
        {
            Material mat = spriteMaterial;
            return mat != null ? mat.mainTexture : null;
        }
    }

    public List<UISpriteData> spriteList
    {
        get { return mReplacement != null ? mReplacement.spriteList : mSprites; }
        set
        {
            if (mReplacement != null)
            {
                mReplacement.spriteList = value;
            }
            else
            {
                mSprites = value;
            }
        }
    }

    /// <summary>
    /// The names of all the sprites.
    /// </summary>
    public List<string> spriteNamesList
    {
        get
        {
            var names = new List<string>();
            foreach (var sprite in spriteList)
            {
                names.Add(sprite.name);
            }
            return names;
        }
    }

    /// <summary>
    /// The sprite of that name, or null.
    /// </summary>
    public UISpriteData GetSprite(string spriteName)
    {
        if (string.IsNullOrEmpty(spriteName))
        {
            return null;
        }
        foreach (var sprite in spriteList)
        {
            if (sprite.name == spriteName)
            {
                return sprite;
            }
        }
        return null;
    }
}
