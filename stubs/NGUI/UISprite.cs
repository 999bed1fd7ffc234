// Stand-in for the NGUI interface kit: UISprite, a widget showing one named sprite of an atlas.
public class UISprite : UIBasicSprite
{
    private UIAtlas mAtlas;

    private string mSpriteName;

    private UISpriteData mSprite;

    public UIAtlas atlas
    {
        get { return mAtlas; }
        set
        {
            if (mAtlas == value)
            {
                return;
            }
            mAtlas = value;
            mSprite = null;
            MarkAsChanged();
        }
    }

    public string spriteName
    {
        get { return mSpriteName; }
        set
        {
            if (mSpriteName == value)
            {
                return;
            }
            mSpriteName = value;
            mSprite = null;
            MarkAsChanged();
        }
    }

    /// <summary>
    /// The atlas entry of the sprite name, or null when the atlas has none.
    /// </summary>
    public UISpriteData GetAtlasSprite()
    {
        if (mSprite == null && mAtlas != null && !string.IsNullOrEmpty(mSpriteName))
        {
            mSprite = mAtlas.GetSprite(mSpriteName);
        }
        return mSprite;
    }

    public void SetNewSpriteName(string newSpriteName)
    {
        spriteName = newSpriteName;
    }

    /// <summary>
    /// Marks a sprite that does not change by itself as needing to be drawn again.
    /// </summary>
    public void MarkStaticDirty()
    {
        MarkAsChanged();
    }

    /// <summary>
    /// A simple or filled sprite takes the size of its atlas entry.
    /// </summary>
    public override void MakePixelPerfect()
    {
        base.MakePixelPerfect();
        UISpriteData sp = GetAtlasSprite();
        if (sp != null && (type == Type.Simple || type == Type.Filled))
        {
            SetDimensions(sp.width, sp.height);
        }
    }
}
