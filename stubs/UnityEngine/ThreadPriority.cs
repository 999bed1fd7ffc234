// Stand-in for the Unity engine: priority of background loading.
namespace UnityEngine
{
	public enum ThreadPriority
	{
		Low = 0,
		BelowNormal = 1
	}
}
