// Stand-in for the NGUI interface kit: UITexture, a widget showing a whole texture or a part of it.
using UnityEngine;

public class UITexture : UIBasicSprite
{
    private Texture mTexture;

    private Rect mRect = new Rect(0f, 0f, 1f, 1f);

    public override Texture mainTexture
    {
        get { return mTexture; }
        set
        {
            if (mTexture == value)
            {
                return;
            }
            mTexture = value;
            MarkAsChanged();
        }
    }

    /// <summary>
    /// The part of the texture shown, in texture coordinates.
    /// </summary>
    public Rect uvRect
    {
        get { return mRect; }
        set
        {
            if (mRect == value)
            {
                return;
            }
            mRect = value;
            MarkAsChanged();
        }
    }
}
