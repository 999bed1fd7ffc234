// Stand-in for the Unity engine: a rectangle of a texture to draw (none ship with this build).
namespace UnityEngine
{
	public sealed class Sprite : Object
	{
		private Sprite()
		{
		}
	}
}
