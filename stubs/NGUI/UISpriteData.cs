// Stand-in for the NGUI interface kit: UISpriteData, where one sprite lies in its atlas texture.
public class UISpriteData
{
    public string name = "Sprite";

    public int x;

    public int y;

    public int width;

    public int height;
}
