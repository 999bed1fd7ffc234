// Stand-in for the Unity engine: a rectangle of a texture to draw (none ship with this build).
namespace UnityEngine
{
	public sealed class Sprite : Object
	{
		private Sprite()
		{
		}

		/// <summary>A sprite over the rectangle of the texture; nothing is drawn here, so it keeps nothing of them.</summary>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			return new Sprite { name = string.Empty };
		}
	}
}
