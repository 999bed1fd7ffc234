// Stand-in for the Unity engine: a 2D texture whose pixels are kept in memory.
namespace UnityEngine
{
	public class Texture2D : Texture
	{
		private Color[] _pixels;

		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			base.width = width;
			base.height = height;
			this.format = format;
			_pixels = new Color[width * height];
			name = string.Empty;
		}

		public TextureFormat format { get; private set; }

		public Color GetPixel(int x, int y)
		{
			if (width == 0 || height == 0) return default(Color);
			x = Mathf.Clamp(x, 0, width - 1);
			y = Mathf.Clamp(y, 0, height - 1);
			return _pixels[y * width + x];
		}

		public void SetPixel(int x, int y, Color color)
		{
			if (x < 0 || y < 0 || x >= width || y >= height) return;
			_pixels[y * width + x] = color;
		}

		/// <summary>Copies a rectangle of the screen into the texture at (destX, destY); nothing is drawn here, so it reads black.</summary>
		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
		{
			for (int y = 0; y < (int)source.height; y++)
			{
				for (int x = 0; x < (int)source.width; x++)
				{
					SetPixel(destX + x, destY + y, Color.black);
				}
			}
		}

		public void Apply()
		{
		}
	}
}
