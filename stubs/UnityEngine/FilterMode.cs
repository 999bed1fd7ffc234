// Stand-in for the Unity engine: how a texture is filtered.
namespace UnityEngine
{
	public enum FilterMode
	{
		Point,
		Bilinear,
		Trilinear
	}
}
