// Stand-in for the Unity engine: the phase of a touch.
namespace UnityEngine
{
	public enum TouchPhase
	{
		Began = 0,
		Ended = 3
	}
}
