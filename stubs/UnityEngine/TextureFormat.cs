// Stand-in for the Unity engine: pixel formats of a texture.
namespace UnityEngine
{
	public enum TextureFormat
	{
		RGB24 = 3
	}
}
