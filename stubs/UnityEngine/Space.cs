// Stand-in for the Unity engine: the space a transform moves or turns in.
namespace UnityEngine
{
	public enum Space
	{
		World,
		Self
	}
}
